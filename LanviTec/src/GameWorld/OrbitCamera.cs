/*
 * Orbits a scripted camera around a point just in front of and above the player, driven by look
 * input. Update creates the camera if needed. CamRotate then turns the stick input into two
 * clamped angles, converts them with polar3DToWorld3D into a world position at _radius from that
 * point, and aims the rendering camera at the point. Update then makes this camera the rendering
 * one. Dispose releases the camera so that the next Update creates a new one.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace LanviTec.GameWorld
{
    public class OrbitCamera
    {
        public Camera Handle;

        public float _polarAngleDeg = 1;
        public float _azimuthAngleDeg = 90;
        public float _radius = 1.3f;
        public float _orbitAngle;
        public float _minOrbit = 0;
        public float _maxOrbit = 360;

        public Vector3 offset = new Vector3(0, 0.4f, 0.2f);

        /// <summary>
        /// Full stick deflection adds 7 degrees per call. The horizontal angle is clamped to
        /// _minOrbit.._maxOrbit and the vertical one to 100..140.
        /// </summary>
        public void CamRotate()
        {
            float x = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, Control.LookLeftRight);
            float y = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, Control.LookUpDown);

            _polarAngleDeg += x * 7;
            if (_polarAngleDeg >= _maxOrbit)
            {
                _polarAngleDeg = _maxOrbit;
            }

            if (_polarAngleDeg <= _minOrbit)
            {
                _polarAngleDeg = _minOrbit;
            }

            _azimuthAngleDeg += y * 7;
            if (_azimuthAngleDeg >= 140)
            {
                _azimuthAngleDeg = 140;
            }

            if (_azimuthAngleDeg <= 100)
            {
                _azimuthAngleDeg = 100;
            }

            Vector3 entityPosition = Game.Player.Character.GetOffsetPosition(offset);
            Vector3 pos = polar3DToWorld3D(entityPosition, _radius, _polarAngleDeg, _azimuthAngleDeg);
            World.RenderingCamera.Position = new Vector3(pos.X, pos.Y, pos.Z);

            World.RenderingCamera.PointAt(entityPosition);
        }

        /// <summary>
        /// Spherical to Cartesian with the vertical term negated. At azimuth 90 the camera sits
        /// level with the point. Within the 100 to 140 clamp the cosine is negative, so the camera
        /// rises above the point; for example, radius 1.3 at 120 degrees gives z +0.65 and a
        /// horizontal distance of about 1.13.
        /// </summary>
        public Vector3 polar3DToWorld3D(
            Vector3 entityPosition,
            float radius,
            float polarAngleDeg,
            float azimuthAngleDeg
        )
        {
            // convert degrees to radians
            double polarAngleRad = polarAngleDeg * Math.PI / 180;
            double azimuthAngleRad = azimuthAngleDeg * Math.PI / 180;

            float x = entityPosition.X + radius *
                (float)(Math.Sin(azimuthAngleRad) * Math.Cos(polarAngleRad));
            float y = entityPosition.Y - radius *
                (float)(Math.Sin(azimuthAngleRad) * Math.Sin(polarAngleRad));
            float z = entityPosition.Z - radius * (float)Math.Cos(azimuthAngleRad);

            return new Vector3(x, y, z);
        }

        public void Update()
        {
            Vector3 posOffset = Game.Player.Character
                .GetOffsetPosition(new Vector3(0, 0.4f, 0.2f));
            Vector3 camPos = polar3DToWorld3D(posOffset, _radius, _polarAngleDeg, _azimuthAngleDeg);
            // Retries creation with a one-frame yield until a camera is returned, blocking the
            // calling script until then.
            while (Handle == null)
            {
                Handle = World.CreateCamera(new Vector3(camPos.X, camPos.Y, camPos.Z), new Vector3(1, 0, 0), 50);
                Script.Wait(0);
            }

            CamRotate();

            World.RenderingCamera = Handle;
        }

        public void Dispose()
        {
            if (Handle != null && Handle.Equals(World.RenderingCamera))
            {
                World.RenderingCamera = null;
            }

            Handle?.Delete();
            Handle = null;
            GC.SuppressFinalize(this);
        }
    }
}
