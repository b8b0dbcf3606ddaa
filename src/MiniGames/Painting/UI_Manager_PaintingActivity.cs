/*
 * Collects Inspector references to the painting activity's NGUI controls and provides click
 * handlers whose only visible effect is a debug log line. References come in parallel families
 * that share an option suffix, such as 01 to 08 for palette slots or 64 down to 12 for brush
 * sizes, under col_, hi_, btn_ and obj_ prefixes; the eraser options appear in the hi_, btn_ and
 * obj_ families. Two confirmation popups, quit and clear, each bundle a root object, yes and no
 * buttons and three labels.
 */
using UnityEngine;

namespace MiniGames.Painting {
    public class UI_Manager_PaintingActivity : MonoBehaviour {

        //Color container
        public GameObject col_colorWheelButton;
        public GameObject col_colorWheelDraggable;

        /// <summary>
        /// Eight palette slots; the same 01 to 08 suffix links each to its hi_activePalette and
        /// btn_activePalette counterpart.
        /// </summary>
        public GameObject col_activePalette01;
        public GameObject col_activePalette02;
        public GameObject col_activePalette03;
        public GameObject col_activePalette04;
        public GameObject col_activePalette05;
        public GameObject col_activePalette06;
        public GameObject col_activePalette07;
        public GameObject col_activePalette08;

        //Brush tool container
        public GameObject col_brushToolCurrent_brush;
        public GameObject col_brushToolCurrent_paint;
        public GameObject col_brushToolCurrent_spray;

        /// <summary>
        /// The brush, line and shape groups each list their three options twice, once with Current
        /// in the name and once without, as separate Inspector slots.
        /// </summary>
        public GameObject col_brushTool_brush;
        public GameObject col_brushTool_paint;
        public GameObject col_brushTool_spray;

        //Line tool container
        public GameObject col_lineToolCurrent_standard;
        public GameObject col_lineToolCurrent_dotted;
        public GameObject col_lineToolCurrent_dashed;

        public GameObject col_lineTool_standard;
        public GameObject col_lineTool_dotted;
        public GameObject col_lineTool_dashed;

        //Shape tool container
        public GameObject col_shapeToolCurrent_triangle;
        public GameObject col_shapeToolCurrent_square;
        public GameObject col_shapeToolCurrent_circle;

        public GameObject col_shapeTool_triangle;
        public GameObject col_shapeTool_square;
        public GameObject col_shapeTool_circle;

        //Brush Size options
        public GameObject col_brushSize_64;
        /// <summary>
        /// Nine size options named from 64 down to 12; the suffix alone pairs each with its
        /// hi_brushSize and btn_brushSize field.
        /// </summary>
        public GameObject col_brushSize_56;
        public GameObject col_brushSize_48;
        public GameObject col_brushSize_40;
        public GameObject col_brushSize_32;
        public GameObject col_brushSize_28;
        public GameObject col_brushSize_24;
        public GameObject col_brushSize_16;
        public GameObject col_brushSize_12;

        //The hi state of active palette shelf
        public GameObject hi_activePalette01;
        /// <summary>
        /// The hi_ fields match the btn_ families option for option: eight palette slots, three
        /// each for brush, line and shape, four erasers and nine sizes.
        /// </summary>
        public GameObject hi_activePalette02;
        public GameObject hi_activePalette03;
        public GameObject hi_activePalette04;
        public GameObject hi_activePalette05;
        public GameObject hi_activePalette06;
        public GameObject hi_activePalette07;
        public GameObject hi_activePalette08;

        //The hi state of the brush tool shelf
        public GameObject hi_brushTool_brush;//brush
        public GameObject hi_brushTool_paint;//paint
        public GameObject hi_brushTool_spray;//spray

        //The hi state of the line tool shelf
        public GameObject hi_lineTool_standard;//standard
        public GameObject hi_lineTool_dotted;//dotted
        public GameObject hi_lineTool_dashed;//dashed

        //The hi state of the shape tool shelf
        public GameObject hi_shapeTool_triangle;//triangle
        public GameObject hi_shapeTool_square;//square
        public GameObject hi_shapeTool_circle;//circle

        //The hi state of the eraser tool shelf
        public GameObject hi_eraserTool_standard;
        /// <summary>
        /// Four eraser options, the same four named in btn_eraserTool and obj_eraserToolCurrent.
        /// </summary>
        public GameObject hi_eraserTool_paw;
        public GameObject hi_eraserTool_star;
        public GameObject hi_eraserTool_heart;

        //The HI state of the brush size container
        public GameObject hi_brushSize_64;
        public GameObject hi_brushSize_56;
        public GameObject hi_brushSize_48;
        public GameObject hi_brushSize_40;
        public GameObject hi_brushSize_32;
        public GameObject hi_brushSize_28;
        public GameObject hi_brushSize_24;
        public GameObject hi_brushSize_16;
        public GameObject hi_brushSize_12;

        //The Buttons on the right side of the screen
        public UIButton btn_colorWheelButton;
        /// <summary>
        /// The BTN_*_Clicked handlers below are public parameterless void methods, the shape that a
        /// UIButton onClick list can bind to in the Inspector.
        /// </summary>
        public UIButton btn_exitButton;
        public UIButton btn_undoButton;
        public UIButton btn_saveButton;
        public UIButton btn_recycleButton;

        //The color shelf Buttons
        public UIButton btn_activePalette01;
        public UIButton btn_activePalette02;
        public UIButton btn_activePalette03;
        public UIButton btn_activePalette04;
        public UIButton btn_activePalette05;
        public UIButton btn_activePalette06;
        public UIButton btn_activePalette07;
        public UIButton btn_activePalette08;

        //The brush tool shelf Buttons
        public UIButton btn_brushTool_brush;
        public UIButton btn_brushTool_paint;
        public UIButton btn_brushTool_spray;

        //The line tool shelf Buttons
        public UIButton btn_lineTool_standard;
        public UIButton btn_lineTool_dotted;
        public UIButton btn_lineTool_dashed;

        //The shape tool shelf Buttons
        public UIButton btn_shapeTool_triangle;
        public UIButton btn_shapeTool_square;
        public UIButton btn_shapeTool_circle;

        //The eraser tool shelf Buttons
        public UIButton btn_eraserTool_standard;
        public UIButton btn_eraserTool_paw;
        public UIButton btn_eraserTool_star;
        public UIButton btn_eraserTool_heart;

        //Brush Size Buttons
        public UIButton btn_brushSize_64;
        public UIButton btn_brushSize_56;
        public UIButton btn_brushSize_48;
        public UIButton btn_brushSize_40;
        public UIButton btn_brushSize_32;
        public UIButton btn_brushSize_28;
        public UIButton btn_brushSize_24;
        public UIButton btn_brushSize_16;
        public UIButton btn_brushSize_12;

        //The shelf buttons on the left side of the screen
        public UIButton btn_shelf_brushTool;
        /// <summary>
        /// One shelf button per tool group: brush, line, shape and eraser.
        /// </summary>
        public UIButton btn_shelf_lineTool;
        public UIButton btn_shelf_shapeTool;
        public UIButton btn_shelf_eraserTool;

        //Gameobject version of the current tool settings
        public GameObject obj_brushToolCurrent_brush;
        /// <summary>
        /// The obj_ Current sets also cover the eraser, which the col_ Current sets do not.
        /// </summary>
        public GameObject obj_brushToolCurrent_paint;
        public GameObject obj_brushToolCurrent_spray;

        public GameObject obj_lineToolCurrent_standard;
        public GameObject obj_lineToolCurrent_dotted;
        public GameObject obj_lineToolCurrent_dashed;

        public GameObject obj_shapeToolCurrent_triangle;
        public GameObject obj_shapeToolCurrent_square;
        public GameObject obj_shapeToolCurrent_circle;

        public GameObject obj_eraserToolCurrent_standard;
        public GameObject obj_eraserToolCurrent_paw;
        public GameObject obj_eraserToolCurrent_star;
        public GameObject obj_eraserToolCurrent_heart;

        public GameObject obj_quitConfirmationPopup;
        /// <summary>
        /// Quit popup parts: yes and no buttons plus labels for the message and each button
        /// caption; the clear popup below repeats this layout.
        /// </summary>
        public UIButton btn_quitConfirmationYes;
        public UIButton btn_quitConfirmationNo;
        public UILabel txt_quitConfirmationMessage;
        public UILabel txt_quitConfirmationYes;
        public UILabel txt_quitConfirmationNo;

        public GameObject obj_clearConfirmationPopup;
        public UIButton btn_clearConfirmationYes;
        public UIButton btn_clearConfirmationNo;
        public UILabel txt_clearConfirmationMessage;
        public UILabel txt_clearConfirmationYes;
        public UILabel txt_clearConfirmationNo;

        private void Start() {
        }

        public void SetUIColor(Color inColor) {
        }

        /// <summary>
        /// Logs a fixed message and changes no state.
        /// </summary>
        public void TestButton() {
            Dbg.Log("TestButtonWorks!!!!");
        }

        public void BTN_colorPicker_Clicked() {
            Dbg.Log("colorPicker clicked~!");

            // Picks one of four colours with nested coin flips: the first chooses between the
            // red/blue and green/yellow pairs, the second within the pair, so each comes up about
            // a quarter of the time.
            Color color = Random.value > .5f ? Random.value > .5f ? Color.red : Color.blue : Random.value > 0.5f ? Color.green : Color.yellow;
        }

        /// <summary>
        /// Each remaining handler logs its own message and does nothing else.
        /// </summary>
        public void BTN_undo_Clicked() {
            Dbg.Log("undo clicked~!");
        }

        public void BTN_save_Clicked() {
            Dbg.Log("save clicked~!");
        }

        public void BTN_recycle_Clicked() {
            Dbg.Log("recycle clicked~!");
        }

        public void BTN_exit_Clicked() {
            Dbg.Log("exit clicked~!");
        }
    }
}
