/*
 * Every frame overwrites the global Physics.gravity with a straight-down vector of length
 * gravityMagnitude. Alongside, it keeps a low-pass filtered accelerometer reading seeded in Start;
 * SetCalibrateDirection stores that reading as the reference direction for
 * GetCalibratedAcceleration.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
    public class GravityController : MonoBehaviour {

        public Camera gameCamera;
        public float gravityMagnitude;
        public bool useAccelerometerInEditor;
        public float maxAccelerometerTilt = 0.4f;
        public float maxAngle = 30f;
        public float gravityRotateSpeed = 360f;

        private Vector3 _gravity;
        private bool _useMouse;
        private Vector3 _lowPassAcceleration;
        private Vector3 _calibratedDirection;

        // Use this for initialization
        private void Start() {
            this._lowPassAcceleration = Input.acceleration;
            this._calibratedDirection = Vector3.back;
        }

        // Update is called once per frame
        private void Update() {
            Physics.gravity = Vector3.down * this.gravityMagnitude;
        }

        private Vector3 GetCalibratedAcceleration() {
            // Undoes the turn from back onto the calibrated direction, so a reading along that
            // direction comes out as Vector3.back.
            Quaternion rotQuat = Quaternion.Inverse(Quaternion.FromToRotation(Vector3.back, this._calibratedDirection));

            return rotQuat * this.GetFilteredAcceleration();
        }

        private Vector3 GetFilteredAcceleration() {
            float elapsedSec = 60f;
            float deltaTimeSec = 1f / elapsedSec;
            float dampingFactor = 0.25f;
            // t = (1/60)/0.25 ≈ 0.067, so each call moves the filtered value about a fifteenth of
            // the way to the raw reading, whatever the real frame time.
            float t = deltaTimeSec / dampingFactor;

            this._lowPassAcceleration = Vector3.Lerp(this._lowPassAcceleration, this.GetRawAcceleration(), t);

            return this._lowPassAcceleration;
        }

        private Vector3 GetRawAcceleration() {
            return Input.acceleration;
        }

        public void SetCalibrateDirection() {
            this._calibratedDirection = this.GetFilteredAcceleration();
        }
    }
}
