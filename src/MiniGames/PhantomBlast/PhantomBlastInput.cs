using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastInput : MonoBehaviour
	{
		public bool useAccelerometerInEditor = false;
		public bool showInput = false;
		public GameObject inputContainer;
		public UISprite inputIndicator;
		public float maxAccelerometerTilt = 0.4f;
		public float inputIndicatorRange = 53f;
		public bool useFilteredAcceleraton = false;
		public float lowPassKernelWidthInFrames = 10f;

		public static Vector2 Axis { get; protected set; }

		public bool tempOverrideInput = false;
		public Vector2 tempOverrideValue = Vector2.zero;

		private Vector3 _lowPassAcceleration;
		private Vector3 _calibratedDirection;

		void Start()
		{
			_lowPassAcceleration = Input.acceleration;
			_calibratedDirection = -Vector3.forward;

			if (inputContainer) inputContainer.SetActive(showInput);
		}

		void Update()
		{
			bool useMouse = false;
#if UNITY_EDITOR
			useMouse = !useAccelerometerInEditor;
#endif

			if (useMouse)
			{
				Axis = GetInputFromMouse();
			}
			else
			{
				Axis = GetInputFromAccelerometer();
			}

			if(tempOverrideInput)
			{
				Axis = tempOverrideValue;
			}

			if(showInput)
			{
				if(inputIndicator)
				{
					Vector3 indicatorPos = Vector3.zero;
					indicatorPos.x = Mathf.Clamp(Axis.x, -1f, 1f) * inputIndicatorRange;
					indicatorPos.y = Mathf.Clamp(Axis.y, -1f, 1f) * inputIndicatorRange;
					inputIndicator.transform.localPosition = indicatorPos;
				}

				if (inputContainer) inputContainer.SetActive(true);
			}
			else
			{
				if (inputContainer) inputContainer.SetActive(false);
			}
		}

		private Vector2 GetInputFromMouse()
		{
			Vector2 axis = Vector2.zero;
			if (Input.GetMouseButton(0))
			{
				Vector2 pos = (Vector2)Input.mousePosition;
				pos.x -= Screen.width * 0.5f;
				pos.y -= Screen.height * 0.5f;

				Vector3 viewportPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				viewportPos.x = Mathf.Clamp(viewportPos.x, 0.1f, 0.9f);
				viewportPos.x = Mathf.Lerp(0f, 1f, (viewportPos.x - 0.1f) / 0.8f);

				viewportPos.y = Mathf.Clamp(viewportPos.y, 0.1f, 0.9f);
				viewportPos.y = Mathf.Lerp(0f, 1f, (viewportPos.y - 0.1f) / 0.8f);

				axis.x = (Mathf.Clamp01(viewportPos.x) - 0.5f) * 2f;
				axis.y = (Mathf.Clamp01(viewportPos.y) - 0.5f) * 2f;
			}
			return axis;
		}

		private Vector2 GetInputFromAccelerometer()
		{
			Vector3 calibratedAccel = GetCalibratedAcceleration();
			Vector2 axis = Vector2.zero;
			axis.x = calibratedAccel.x;
			axis.y = calibratedAccel.y;

			// Clamp & exagerate tilt
			axis.x = Mathf.Sign(axis.x) * Mathf.Clamp(Mathf.Abs(axis.x), 0f, maxAccelerometerTilt) / maxAccelerometerTilt;
			axis.y = Mathf.Sign(axis.y) * Mathf.Clamp(Mathf.Abs(axis.y), 0f, maxAccelerometerTilt) / maxAccelerometerTilt;

			return axis;
		}

		Vector3 GetCalibratedAcceleration()
		{
			// This method uses the most recent calibration value to rotate the accelerometer value.
			// This is done to negate the need to have the device perfectly flat when calibrating.
			
			Quaternion fixer = Quaternion.Inverse(Quaternion.FromToRotation(-Vector3.forward, _calibratedDirection));
			Vector3 accel = Vector3.zero;

			if(useFilteredAcceleraton)
			{
				accel = GetFilteredAcceleration();
			}
			else
			{
				accel = GetRawAcceleration();
			}
	
			return fixer * accel;
		}

		Vector3 GetFilteredAcceleration()
		{
			// Lerp filtered accelerometer values
			// https://docs.unity3d.com/ScriptReference/Input-acceleration.html

			float updateInterval = 60f; // How many times a second accelerometer values are sent to the game. Known as frequence.
			float octaveFrequency = 1f / updateInterval; // In seconds, how long it takes for a wave to repeat itself (in this case 60 folds per second)
			float lowPassKernelWidthInSeconds = octaveFrequency * lowPassKernelWidthInFrames; // In seconds. How much history each accelerometer value holds. 
			float lowPassFilterFactor = octaveFrequency / lowPassKernelWidthInSeconds; // Decimal. The closer this value is to one the faster it does the calculations. "The low-pass filter factor should be proportional to the frame update interval"

			_lowPassAcceleration = Vector3.Lerp(_lowPassAcceleration, GetRawAcceleration(), lowPassFilterFactor);
			return _lowPassAcceleration;
		}

		Vector3 GetRawAcceleration()
		{
			return Input.acceleration;
		}

		public void SetCalibrateDirection()
		{
			_calibratedDirection = GetFilteredAcceleration();
		}
	}
}
