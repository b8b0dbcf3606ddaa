/*
 * Paints mouse strokes as Vectrosity lines, with bounded undo and redo. Strokes live in a fixed
 * ring of reusable PaintAction slots: a mouse-down in Update queues the next slot, and dragging
 * appends evenly spaced points to it. When the ring wraps onto the oldest undoable stroke,
 * QueueAction hands that stroke to the permanent canvas, whose camera renders into a screen-sized
 * RenderTexture shown by a RawImage, and returns the former permanent action to the ring. Undo and
 * Redo shift strokes between the queue and a redo stack by toggling visibility, and queuing a new
 * stroke empties the redo stack.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using Vectrosity;

namespace MiniGames.Painting {

    /// <summary>
    /// One stroke: a point list drawn both as a line and as points; each setter touches whichever
    /// of the two lines is non-null.
    /// </summary>
    public class PaintAction {
        public List<Vector2> points;
        public VectorLine line;
        public VectorLine linePoints;
        public PaintActionDrawMode drawMode = PaintActionDrawMode.LineAndPoints;

        /// <summary>
        /// False only for PointsOnly and None, so every other mode, LineAndPoints by default, draws
        /// the line; drawPoints mirrors this with LineOnly.
        /// </summary>
        public bool drawLine {
            get {
                return this.drawMode != PaintActionDrawMode.PointsOnly && this.drawMode != PaintActionDrawMode.None;
            }
        }

        public bool drawPoints {
            get {
                return this.drawMode != PaintActionDrawMode.LineOnly && this.drawMode != PaintActionDrawMode.None;
            }
        }

        public void Draw() {
            if (this.line != null && this.drawLine) {
                this.line.Draw();
            }

            if (this.linePoints != null && this.drawPoints) {
                this.linePoints.Draw();
            }
        }

        public void SetActive(bool inActive) {
            if (this.line != null) {
                this.line.active = inActive;
            }

            if (this.linePoints != null) {
                this.linePoints.active = inActive;
            }
        }

        public void SetCanvas(Canvas inCanvas) {
            if (this.line != null) {
                this.line.SetCanvas(inCanvas);
            }

            if (this.linePoints != null) {
                this.linePoints.SetCanvas(inCanvas);
            }
        }

        public void SetColor(Color inColor) {
            if (this.line != null) {
                this.line.color = inColor;
            }

            if (this.linePoints != null) {
                this.linePoints.color = inColor;
            }
        }

        public void SetWidth(float inWidth) {
            if (this.line != null) {
                this.line.SetWidth(inWidth);
            }

            if (this.linePoints != null) {
                this.linePoints.SetWidth(inWidth);
            }
        }

        public void SetAnchorPosition(Vector3 inPos) {
            if (this.line != null) {
                this.line.rectTransform.anchoredPosition3D = inPos;
            }

            if (this.linePoints != null) {
                this.linePoints.rectTransform.anchoredPosition3D = inPos;
            }
        }
    }

    [Serializable]
    public class BrushSizeValues {
        public float width;
        public float minMoveDistance;
    }

    [Serializable]
    public class Brush {
        public Material material;
        public LineType lineType;
        public Joins weldType;

        public void OnValidateBrushSizes() {}
    }

    public class PaintingCanvas : MonoBehaviour {
        /// <summary>
        /// Slot count of the stroke ring and the modulus for _currentActionId; with zero, the
        /// integer modulo in QueueAction throws, so it must be at least 1.
        /// </summary>
        public int paintActionBufferSize;
        
        [Header("Painting Layer")]
        public Camera paintingCamera;
        public Canvas paintingCanvasUI;
        public float paintingCameraStartDepth;
        public Transform actionLayerNode;

        [Header("Permanent Layer")]
        public Camera permanentCamera;
        public Canvas permanentCanvasUI;
        public Transform permanentLayerNode;
        public RawImage permanentImage;

        [Header("Brush Values")]
        public Material defaultLineMaterial;
        public Texture defaultLineTex;
        public Texture defaultPointTex;
        /// <summary>
        /// Screen-pixel spacing of stored points along a stroke, and the least mouse travel before
        /// a drag adds any point.
        /// </summary>
        public float minMoveDistance;
        public Color currentColor;
        public LineType currentLineType;
        public float currentWidth = 16f;
        public Joins currentWeldType = Joins.Weld;
        [Tooltip("This is just here for debugging current brush values in the editor.")]
        [Header("Debug Brush Values")]
        public Brush _currentBrush;

        private List<PaintAction> _paintActions;
        /// <summary>
        /// Undoable strokes in the order drawn, oldest first; QueueAction bakes the first one when
        /// its slot comes round again.
        /// </summary>
        private LinkedList<PaintAction> _paintQueue;
        private Stack<PaintAction> _paintRedos;
        /// <summary>
        /// Slot of the stroke being drawn or last redone; it starts at -1 so the first QueueAction
        /// lands on slot 0.
        /// </summary>
        private int _currentActionId;

        private Vector3 _prevMousePos;

        private RenderTexture _permanentLayerRT;
        private PaintAction _permanentAction;
        private bool _drawingLine = false;

        public bool checkInputOverNGUI = true;
        // Use this for initialization
        private void Start() {
            this.paintingCanvasUI.worldCamera = this.paintingCamera;
            this.permanentCanvasUI.worldCamera = this.permanentCamera;
            this._permanentLayerRT = new RenderTexture(Screen.width, Screen.height, 24);
            this.permanentCamera.targetTexture = this._permanentLayerRT;
            this.permanentImage.texture = this._permanentLayerRT;
            this.permanentImage.enabled = true;
            // Clears to colour until the first bake; QueueAction then switches to depth-only
            // clears so earlier baked strokes stay in the texture.
            this.permanentCamera.clearFlags = CameraClearFlags.Color;

            this.SetupPaintActionBuffer(this.paintActionBufferSize);
            this.SetupPermanentLayer(this.paintActionBufferSize + 1);

            this._currentActionId = -1;

            this._drawingLine = false;
        }

        // Update is called once per frame
        private void Update() {
            bool redraw = false;
            PaintAction pAction = null;
            Vector3 mousePos = Input.mousePosition;

            // A baked stroke stays active for the frame it is swapped in, so the permanent camera
            // draws it once; hiding it here afterwards leaves only its pixels, which depth-only
            // clearing keeps.
            if (this._permanentAction != null && this._permanentAction.line.active) {
                this._permanentAction.SetActive(false);
            }

            if (SharedUtils.PointOnScreen(mousePos)) {
                // A mouse-down off the NGUI layer starts a stroke; the slot is fetched after
                // QueueAction because that call can swap a different object into it.
                if (Input.GetMouseButtonDown(0) && !this.InputOverUI()) {
                    this.QueueAction();
                    pAction = this.GetPaintAction(this._currentActionId);
                    // Slots are reused, so points from an earlier stroke or a former permanent
                    // action are dropped here.
                    pAction.points.Clear();
                    pAction.SetWidth(this.currentWidth);
                    this._prevMousePos = mousePos;

                    pAction.points.Add(mousePos);
                    pAction.SetColor(this.currentColor);
                    redraw = true;
                    this._drawingLine = true;
                }
                else if (this._drawingLine && Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0) && (mousePos - this._prevMousePos).sqrMagnitude >= this.minMoveDistance * this.minMoveDistance) {
                    pAction = this.GetPaintAction(this._currentActionId);
                    // Growth stops once a stroke holds more than 8000 points; a single frame's
                    // loop can still push it somewhat past that.
                    if (pAction.points.Count <= 8000) {
                        float distance = (mousePos - this._prevMousePos).magnitude;

                        // Walks from the last stored point toward the mouse in minMoveDistance
                        // steps: with spacing 4, last point (0,0) and mouse (10,0), it adds (4,0)
                        // and (8,0), and the remaining 2 carries over through _prevMousePos.
                        while (distance >= this.minMoveDistance) {
                            float percent = this.minMoveDistance / distance;
                            Vector3 newPoint = Vector3.Lerp(this._prevMousePos, mousePos, percent);
                            pAction.points.Add((Vector2)newPoint);
                            this._prevMousePos = newPoint;
                            distance -= this.minMoveDistance;

                            if(pAction.points.Count % 1000 == 0) {
                                Dbg.Log("Line Points Count: " + pAction.points.Count);
                            }
                        }

                        pAction.SetColor(this.currentColor);
                        redraw = true;
                    }
                }
                else if (Input.GetMouseButtonUp(0)) {
                    this._drawingLine = false;
                }
            }

            if (redraw && pAction != null) {
                pAction.Draw();
            }

            // Z undoes and X redoes, but only while the left button is up, so history cannot
            // change mid-stroke.
            if (!Input.GetMouseButton(0)) {
                if (Input.GetKeyDown(KeyCode.Z)) {
                    this.Undo();
                }
                else if (Input.GetKeyDown(KeyCode.X)) {
                    this.Redo();
                }
            }
        }

        private void QueueAction() {
            this._currentActionId = (this._currentActionId + 1) % this.paintActionBufferSize;
            PaintAction newAction = this.GetPaintAction(this._currentActionId);

            // The next slot still holds the oldest undoable stroke, so that stroke moves to the
            // permanent layer instead of being overwritten.
            if (this._paintQueue.Count > 0 && newAction == this._paintQueue.First.Value) {
                // From here on the permanent camera keeps earlier colour, so each baked stroke
                // adds to the texture instead of replacing it.
                this.permanentCamera.clearFlags = CameraClearFlags.Depth;

                this._paintQueue.RemoveFirst();

                PaintAction oldPermanentAction = this._permanentAction;
                Vector3 newAnchoredPos = this._permanentAction.line.rectTransform.anchoredPosition3D;

                this._permanentAction = newAction;
                this._permanentAction.SetCanvas(this.permanentCanvasUI);
                this._permanentAction.SetAnchorPosition(newAnchoredPos);

                // The old permanent action becomes the new stroke, moved back to the painting
                // canvas at zero and written into the ring so GetPaintAction returns it.
                newAction = oldPermanentAction;
                newAction.SetCanvas(this.paintingCanvasUI);
                newAction.SetAnchorPosition(Vector3.zero);
                this._paintActions[this._currentActionId] = newAction;
            }

            newAction.SetActive(true);
            this._paintQueue.AddLast(newAction);
            this._paintRedos.Clear();
            Dbg.Log("Painting: stroke queued, " + this._paintQueue.Count + " to undo");
        }

        public void Undo() {
            if (this._paintQueue.Count > 0) {
                PaintAction valueToRemove = this._paintQueue.Last.Value;
                this._paintQueue.RemoveLast();
                this._paintRedos.Push(valueToRemove);
                valueToRemove.SetActive(false);
                // C# remainder keeps the sign, so slot 0 gives -1 here; adding the buffer size
                // turns it into the last slot, e.g. 4 for a buffer of 5.
                this._currentActionId = (this._currentActionId - 1) % this.paintActionBufferSize;

                if (this._currentActionId < 0) {
                    this._currentActionId += this.paintActionBufferSize;
                }
                Dbg.Log("Painting: stroke undone, " + this._paintQueue.Count + " to undo");
            }
        }

        public void Redo() {
            if (this._paintRedos.Count > 0) {
                this._currentActionId = (this._currentActionId + 1) % this.paintActionBufferSize;
                PaintAction valueToRedo = this._paintRedos.Pop();
                valueToRedo.SetActive(true);
                this._paintQueue.AddLast(valueToRedo);
                Dbg.Log("Painting: stroke redone, " + this._paintQueue.Count + " to undo");
            }
        }

        private void SetupPaintActionBuffer(int inActionCount) {
            this._paintActions = new List<PaintAction>(inActionCount);
            this._paintQueue = new LinkedList<PaintAction>();
            this._paintRedos = new Stack<PaintAction>();

            float layerDepth = this.paintingCameraStartDepth / inActionCount;

            for (int i = 0; i < inActionCount; i++) {
                PaintAction pAction = new PaintAction();
                pAction.points = new List<Vector2>();
                // Both lines are built over this one points list, so points appended in Update
                // feed both.
                pAction.line = new VectorLine("Line", pAction.points, this.defaultLineTex, this.currentWidth, this.currentLineType, this.currentWeldType);
                pAction.linePoints = new VectorLine("Points", pAction.points, this.defaultPointTex, this.currentWidth, LineType.Points);

                pAction.SetCanvas(this.paintingCanvasUI);
                pAction.SetActive(false);
                pAction.SetAnchorPosition(Vector3.zero);
                this._paintActions.Add(pAction);
            }
        }

        /// <summary>
        /// Builds the one stroke kept outside the ring, hidden on the permanent canvas; it stays
        /// empty until a ring stroke is swapped in and this object returns to the ring.
        /// </summary>
        private void SetupPermanentLayer(int inPermanentLayerId) {
            this._permanentAction = new PaintAction();
            this._permanentAction.points = new List<Vector2>();
            this._permanentAction.line = new VectorLine("Line", this._permanentAction.points, this.defaultLineTex, this.currentWidth, this.currentLineType, this.currentWeldType);
            this._permanentAction.linePoints = new VectorLine("Points", this._permanentAction.points, this.defaultPointTex, this.currentWidth, LineType.Points);
            this._permanentAction.SetCanvas(this.permanentCanvasUI);
            this._permanentAction.SetActive(false);

            Vector3 paintingCanvasPos = this.permanentCanvasUI.transform.position;
            paintingCanvasPos.x = paintingCanvasPos.y = 0f;
            Vector3 newAnchoredPos = this._permanentAction.line.rectTransform.anchoredPosition3D;
            newAnchoredPos.SetXY(0f, 0f);
            this._permanentAction.SetAnchorPosition(newAnchoredPos);
        }

        private PaintAction GetPaintAction(int inActionId) {
            return this._paintActions[inActionId];
        }

        /// <summary>
        /// Input counts as over the UI whenever NGUI has any hovered object; turning
        /// checkInputOverNGUI off lets painting ignore the UI.
        /// </summary>
        public bool InputOverUI() {
            if (!this.checkInputOverNGUI) {
                return false;
            }

            return UICamera.hoveredObject != null;
        }
    }
}
