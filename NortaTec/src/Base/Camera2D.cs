/*
 * Keeps a 2D camera's position, rotation and zoom in simulation units and builds two view matrices
 * from them: SimView in simulation units and View in pixels for sprite batches. Callers set
 * targets through properties or move the camera directly. Update runs once per frame: it follows a
 * tracked body, eases from a start point while showLevel is set, clamps to bounds at zoom 1 and
 * eases the zoom upward. It then rebuilds both matrices through SetView. The screen/world
 * conversions use the simulation-unit matrices, so world coordinates are in simulation units.
 */
using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Base
{
	public class Camera2D
	{
		private static GraphicsDevice _graphics;
		private Vector2 _currentPosition;
		private float _currentRotation;
		private bool _positionTracking;
		private Matrix _projection;
		private Vector2 _targetPosition;
		private float _targetRotation;
		private Body _trackingBody;
		private Matrix _view;
		private Matrix _batchView;
		private float _currentZoom;
		private float _zoomTo;
		/// <summary>
		/// Given in pixels and converted once in the constructor, so (240, 400) becomes (2.4, 4.0);
		/// SetView maps the camera position onto this point.
		/// </summary>
		private Vector2 _translateCenter=new Vector2(240, 400);
		/// <summary>
		/// Minimum and maximum start out equal, so the clamps in Update pin the camera to one point
		/// until the bounds are changed.
		/// </summary>
		private Vector2 _minPosition = new Vector2(240, 170);
		private Vector2 _maxPosition = new Vector2(240, 170);

		public bool showLevel;
		private Vector2 showLevelStartPosition;
		private Vector2 _actualPostition;
		/// <summary>
		/// _startTime and _totalTime form a clock shared by the showLevel and zoom eases. While
		/// both are idle they advance together, so an ease's elapsed time (_totalTime minus
		/// _startTime) starts at zero on the frame it begins.
		/// </summary>
		private TimeSpan _startTime;
		private TimeSpan _totalTime;

		public Camera2D ()
		{
			_graphics = EngineManager.Instance.graphics.GraphicsDevice;
			
			
		
			// Orthographic projection over the viewport in simulation units, with top 0 and bottom
			// at the viewport height, so Y grows downward as on screen.
			_projection = Matrix.CreateOrthographicOffCenter (0,
		                                                 Common.ToSimUnits (_graphics.Viewport.Width),
		                                                 Common.ToSimUnits (_graphics.Viewport.Height),
		                                                 0, -1, 2);
			_view = Matrix.Identity;
			_batchView = Matrix.Identity;
            // Must be converted before ResetCamera, because ResetCamera calls SetView, which reads
            // this as simulation units.
            _translateCenter = Common.ToSimUnits (_translateCenter);
			ResetCamera ();


			_minPosition = Common.ToSimUnits (_minPosition);
			_maxPosition = Common.ToSimUnits (_maxPosition);
			Position = new Vector2 (240, 0);
		}
		public Matrix SimView {
			get { return _view; }
		}
		public Matrix SimProjection {
			get { return _projection; }
		}
		public Matrix View {
            get { return _batchView; }
        }

		/// <summary>
		/// Read and written in pixels; the stored value is in simulation units.
		/// </summary>
		public Vector2 Position {
			get { return Common.ToDisplayUnits (_currentPosition); }
			set { _currentPosition = Common.ToSimUnits (value); }
		}
		public Vector2 TranslateCenter {
			get { return Common.ToDisplayUnits (_translateCenter); }
			set { _translateCenter = Common.ToSimUnits (value); }
		}
		public Vector2 MaxPosition {
			get { return Common.ToDisplayUnits (_maxPosition); }
			set { _maxPosition = Common.ToSimUnits (value); }
		}
		/// <summary>
		/// Only the maximum X and the minimum Y change; the other two components keep their earlier
		/// values.
		/// </summary>
		internal void SetBounds(Vector2 cameraBounds_){
			_maxPosition.X = Common.ToSimUnits (cameraBounds_.X);
			_minPosition.Y = Common.ToSimUnits (cameraBounds_.Y);
		}
		public Vector2 MinPosition{
			get { return Common.ToDisplayUnits (_minPosition); }
			set { _minPosition = Common.ToSimUnits (value); }
		}

		public float Rotation {
			get { return _currentRotation; }
			// Sets only the target, and Update never eases rotation, so the value takes effect on
			// Jump2Target(). C# % keeps the sign, so 7 becomes about 0.717 and -7 about -0.717.
			set { _targetRotation = value % MathHelper.TwoPi; }
		}

		public float Zoom {
			get { return _currentZoom; }
			// Sets only the target. Update animates only while the current zoom is below it, so a
			// lower target leaves the zoom unchanged.
			set { _zoomTo = value; }
		}

		public Body TrackingBody {
			get { return _trackingBody; }
			set {
				_trackingBody = value;
				// Assigning null leaves the flag as it was, but Update also checks the body, so
				// tracking stops anyway.
				if (_trackingBody != null)
					_positionTracking = true;
			}
		}

		public bool EnablePositionTracking {
			get { return _positionTracking; }
			set {
				if (value == true && _trackingBody != null)
					_positionTracking = true;
				else
					_positionTracking = false;
			}
		}

		public bool EnableTracking {
			set { EnablePositionTracking = value; }
		}

		/// <summary>
		/// The amount is in simulation units. The target follows the camera so that clamps and
		/// eases start from the new spot.
		/// </summary>
		public void MoveCamera (Vector2 amount)
		{
			_currentPosition += amount;
			_targetPosition = _currentPosition;
			_positionTracking = false;
		}

		public void RotateCamera (float amount)
		{
			_currentRotation += amount;
			_targetRotation = _currentRotation;
			_positionTracking = false;
		}

		public void ResetCamera ()
		{
			_currentPosition = new Vector2 (0, 0);
			_targetPosition = new Vector2 (0, 0);
			showLevelStartPosition = new Vector2 (0, 0);
			showLevel = false;

            
			_currentRotation = 0;
			_targetRotation = 0;
			_positionTracking = false;
			_zoomTo = _currentZoom = 1;
			SetView ();
		}

		public void Jump2Target ()
		{
			_currentPosition = _targetPosition;
			_currentRotation = _targetRotation;

			SetView ();
		}

		/// <summary>
		/// Takes pixels and moves both current and target, so no ease follows.
		/// </summary>
		public void Jump2Target (Vector2 newPosition)
		{
			_currentPosition = _targetPosition = Common.ToSimUnits (newPosition);
			SetView ();
		}

		/// <summary>
		/// Places the camera at the given pixel position and starts a showLevel run toward the
		/// clamped target. The ease clock is not reset here; Update's idle branch has already kept
		/// it at zero elapsed.
		/// </summary>
		public void SetShowLevelPosition (Vector2 newPosition)
		{
			_currentPosition = showLevelStartPosition = Common.ToSimUnits (newPosition);
			showLevel = true;
		}

		
        public void SetView ()
		{
			Matrix rotationMatrix = Matrix.CreateRotationZ (_currentRotation);
			Matrix zoomMatrix = Matrix.CreateScale (_currentZoom);

			Vector3 translateCenter = new Vector3 (_translateCenter, 0);
			Vector3 translateBody = new Vector3 (-_currentPosition, 0);

			// Row-vector order: move the camera position to the origin, rotate, scale, then shift
			// to the center. With position (2.4, 0), center (2.4, 4.0) and zoom 1, the camera
			// point maps to (2.4, 4.0).
			_view = Matrix.CreateTranslation (translateBody) *
                              rotationMatrix *
                              zoomMatrix *
                              Matrix.CreateTranslation (translateCenter);
			// Only the translations carry units, so the batch chain repeats with pixel offsets,
			// and the same example maps (240, 0) to (240, 400).
			translateCenter = Common.ToDisplayUnits(translateCenter);
			translateBody = Common.ToDisplayUnits(translateBody);


			_batchView = Matrix.CreateTranslation (translateBody) *
                              rotationMatrix *
                              zoomMatrix *
                              Matrix.CreateTranslation (translateCenter);
		}

		public void Update (GameTime gameTime)
		{
			if (_trackingBody != null && _positionTracking == true)
				_targetPosition = _trackingBody.Position;
			if (showLevel) {
				Vector2.Max (ref _targetPosition, ref _minPosition, out _targetPosition);
				Vector2.Min (ref _targetPosition, ref _maxPosition, out _targetPosition);
				_totalTime += gameTime.ElapsedGameTime;
				TimeSpan _levelShowTime = new TimeSpan (0,0,0,0,3000);
				// Elapsed time over 3 s eased by 1 - cos(t·π/2). At 1.5 s, t is 0.5 and the factor
				// is about 0.293; at 3 s the factor is 1.
				double ratio = (_totalTime.TotalSeconds - _startTime.TotalSeconds) / _levelShowTime.TotalSeconds;
				float functionValue = (float)ratio;
				functionValue = (float)(-1*Math.Cos(functionValue*MathHelper.PiOver2)+1);





				Vector2 vDistance = _targetPosition - _currentPosition;
				float length = vDistance.Length ();
				
				// The run ends within 0.05 units (5 pixels) of the target. Until then the position
				// is computed from the start point, not stepped from the previous frame.
				if (length > 0.05f)
				{
					vDistance = _targetPosition - showLevelStartPosition;
					_currentPosition = showLevelStartPosition+vDistance*functionValue;
				}
				else
				{
					showLevel = false;
				}
			}
			else if(_currentZoom == 1)
			{
				// At zoom 1 the scaling leaves the bounds as they are. The clamped target is
				// written straight to the current position, so the camera snaps without smoothing.
				Vector2 _minPosi = _minPosition*_currentZoom;
				Vector2 _maxPosi = _maxPosition*_currentZoom;
				Vector2.Max (ref _targetPosition, ref _minPosi, out _currentPosition);
				Vector2.Min (ref _currentPosition, ref _maxPosi, out _currentPosition);
			}


			if (_currentZoom < _zoomTo) {
				_totalTime += gameTime.ElapsedGameTime;
				TimeSpan _zoomTime = new TimeSpan (0,0,0,0,1800);
				double ratio = (_totalTime.TotalSeconds - _startTime.TotalSeconds) / _zoomTime.TotalSeconds;
				
				float functionValue = (float)Math.Min(ratio, 1);
				// Ease-out sin(t*pi/2) over 1.8 s, starting from zoom 1; at 1.8 s it is 1, so the
				// zoom reaches its target and stops.
				functionValue = (float)Math.Sin(functionValue*MathHelper.PiOver2);
				float _minZoom = 1;
				_currentZoom = _minZoom + (_zoomTo - _minZoom) * functionValue;
				
				// The camera covers only half the distance: with _actualPostition (0, 0) and
				// target (4, 2) it ends at (2, 1).
				Vector2 vDistance = _targetPosition-_actualPostition;
				Vector2 halfDistance = vDistance * 1.0f/(2.0f);
				_currentPosition = _actualPostition + halfDistance * functionValue;
				
				
			} else if(!showLevel)
			{
				// Idle branch: keeps the position snapshot and the shared clock in step, so the
				// next ease starts from here at zero elapsed time.
				_actualPostition = _currentPosition;
				_startTime += gameTime.ElapsedGameTime;
				_totalTime = _startTime;
			}
			SetView ();
		}

		/// <summary>
		/// Takes screen pixels and returns simulation units through the simulation-unit projection
		/// and view.
		/// </summary>
		public Vector2 ConvertScreenToWorld (Vector2 location)
		{
			Vector3 point = new Vector3 (location, 0);
			point = _graphics.Viewport.Unproject (point, _projection, _view, Matrix.Identity);

			return new Vector2 (point.X, point.Y);
		}
		/// <summary>
		/// Inverse of ConvertScreenToWorld: takes simulation units and returns screen pixels.
		/// </summary>
		public Vector2 ConvertWorldToScreen (Vector2 location)
		{
			Vector3 point = new Vector3 (location, 0);
			point = _graphics.Viewport.Project (point, _projection, _view, Matrix.Identity);
			
			return new Vector2 (point.X, point.Y);
		}
		
	}
}
