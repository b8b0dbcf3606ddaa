/*
 * Animates a tile through a click-driven cycle: it rises by its collider's height, turns 90
 * degrees about y, then lowers back. Update dispatches on _state to one method per phase, each
 * counting _animTimer down from the phase length and switching state when it reaches zero;
 * SetState also plays a sound for each phase except None. Clicks during a rise or turn queue one
 * extra turn, and a click while lowering reverses into a new rise.
 */
using UnityEngine;

public class TileAnimator : MonoBehaviour {

    /// <summary>
    /// Static, so shared by all tiles: seconds for the rise and, reused, for the lower; changing
    /// them affects every instance.
    /// </summary>
    public static float AnimationRiseTime = 0.125f;
    public static float AnimationRotateTime = 0.25f;
    public GameObject tileGFX;
    public AnimationCurve verticalMovementCurve;
    private TileAnimationState _state;
    private float _animTimer;
    /// <summary>
    /// A single flag, so any number of clicks during one rise or turn adds just one more 90-degree
    /// turn.
    /// </summary>
    private bool _queueRotation;
    private Vector3 _animLoweredPos;
    private Vector3 _animRaisedPos;
    private Vector3 _animStartDir;
    private Vector3 _animEndDir;
    private BoxCollider _boxCollider;

    private void Start() {
        this.SetState(TileAnimationState.None, false);
        this._animTimer = 0f;
        this._queueRotation = false;
        this._boxCollider = this.GetComponent<BoxCollider>();
    }

    private void Update() {
        switch (this._state) {
            
            case TileAnimationState.Rise:
                this.UpdateStateRise();
                break;
            
            case TileAnimationState.Rotate:
                this.UpdateStateRotate();
                break;
            
            case TileAnimationState.Lower:
                this.UpdateStateLower();
                break;
        }
    }

    private void UpdateStateRise() {
        this._animTimer -= Time.deltaTime;
        
        if( this._animTimer <= 0f ) {
            this.tileGFX.transform.position = this._animRaisedPos;
            this.tileGFX.transform.eulerAngles = this._animStartDir;
            this.SetState(TileAnimationState.Rotate);
            this._animTimer = AnimationRotateTime;
        }
        else {
            // Progress runs from 0 to 1 as the timer falls; e.g. 0.0625 s left of 0.125 gives t =
            // 0.5 before the curve reshapes it.
            float t = 1f - this._animTimer / AnimationRiseTime;
            t = this.verticalMovementCurve.Evaluate( t );
            Vector3 pos = this._animLoweredPos + (this._animRaisedPos - this._animLoweredPos) * t;
            this.tileGFX.transform.position = pos;
            this.tileGFX.transform.eulerAngles = this._animStartDir;
        }
    }

    private void UpdateStateRotate() {
        this._animTimer -= Time.deltaTime;

        if (this._animTimer <= 0f) {
            this.tileGFX.transform.position = this._animRaisedPos;
            this.tileGFX.transform.eulerAngles = this._animEndDir;

            // A queued turn chains from the angle just reached: the start takes the old end and
            // the end gains another 90 on y.
            if (this._queueRotation) {
                this.SetState(TileAnimationState.Rotate);
                this._animTimer = AnimationRotateTime;
                this._animStartDir = this._animEndDir;
                this._animEndDir.y += 90f;
                this._queueRotation = false;
            }
            else {
                this.SetState(TileAnimationState.Lower);
                this._animTimer = AnimationRiseTime;
            }
        }
        else {
            float t = 1f - this._animTimer / AnimationRotateTime;
            // Lerps the Euler triple directly, so y going from 0 to 90 passes 45 at halfway.
            this.tileGFX.transform.eulerAngles = Vector3.Lerp(this._animStartDir, this._animEndDir, t);
            this.tileGFX.transform.position = this._animRaisedPos;
        }
    }

    private void UpdateStateLower() {
        this._animTimer -= Time.deltaTime;

        if (this._animTimer <= 0f) {
            this.tileGFX.transform.position = this._animLoweredPos;
            this.tileGFX.transform.eulerAngles = this._animEndDir;
            this.SetState(TileAnimationState.None);
        }
        else {
            float t = 1f - this._animTimer / AnimationRiseTime;
            t = this.verticalMovementCurve.Evaluate( t );
            Vector3 pos = this._animRaisedPos + (this._animLoweredPos - this._animRaisedPos) * t;
            this.tileGFX.transform.position = pos;
            this.tileGFX.transform.eulerAngles = this._animEndDir;
        }
    }

    private void OnClick() {
        this.Rotate();
    }

    private void Rotate() {
        if (this._state == TileAnimationState.None) {
            this._animLoweredPos = this.tileGFX.transform.position;
            // The raised height is the BoxCollider's local size.y, unscaled: a size.y of 1 lifts
            // the graphic 1 world unit above its current position.
            this._animRaisedPos = new Vector3(this._animLoweredPos.x, this._animLoweredPos.y + this._boxCollider.size.y, this._animLoweredPos.z);
            this._animStartDir = this.tileGFX.transform.eulerAngles;
            this._animEndDir = new Vector3(this._animStartDir.x, this._animStartDir.y + 90f, this._animStartDir.z);
            this.SetState(TileAnimationState.Rise);
            this._animTimer = AnimationRiseTime;
            this._queueRotation = false;
        }
        else if (this._state == TileAnimationState.Rise || this._state == TileAnimationState.Rotate) {
            this._queueRotation = true;
        }
        else if (this._state == TileAnimationState.Lower) {
            this.SetState(TileAnimationState.Rise);
            this._animTimer = AnimationRiseTime - this._animTimer;
            this._animStartDir = this._animEndDir;
            this._animEndDir.y += 90f;
        }
    }

    private void SetState(TileAnimationState inState, bool playAudio = true) {
        this._state = inState;

        // Start passes false so the initial None state is silent, and None itself has no sound.
        if (playAudio) {
            switch( this._state ) {
                
                case TileAnimationState.Rise:
                    AudioManager.instance.PlaySound("17451");
                    break;
                
                case TileAnimationState.Lower:
                    AudioManager.instance.PlaySound("17452");
                    break;
                
                case TileAnimationState.Rotate:
                    AudioManager.instance.PlaySound("17455");
                    break;
            }
        }
    }

    private enum TileAnimationState {
        None,
        Rise,
        Rotate,
        Lower
    }
}
