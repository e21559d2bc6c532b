/*
 * Owns a set of cameras keyed by each camera's ID and exposes one of them as Current. Each Add
 * method builds one camera kind, stores it under its ID and returns it without changing which
 * camera is current. Current picks a camera lazily on first read when no ID has been chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GFramework.Base;

namespace GFramework.Camera
{
    public class CameraManager
    {
        /// <summary>
        /// Keyed by each camera's own ID, so adding a camera whose ID is already present replaces
        /// the stored one.
        /// </summary>
        private Dictionary<Guid, ICamera> _cameras;
        private Guid _currentCamId;
       
        public CameraManager()
        {
            _cameras = new Dictionary<Guid, ICamera>();
        }

        public ICamera AddDefaultCamera(Vector3 position, Vector3 target)
        {
            Camera cam = new Camera(position, target);
            _cameras[cam.ID] = cam;
            return cam;

        }

        public ICamera AddFollowingCamera(IDirected origin)
        {
            FollowingCamera cam = new FollowingCamera(origin);

            _cameras[cam.ID] = cam;
            return cam;

        }

        public ICamera AddMouseCamera(Vector3 position, Vector3 target)
        {
            MouseCamera cam = new MouseCamera(position, target);
            _cameras[cam.ID] = cam;
            return cam;


        }

        public ICamera Current
        {
            get
            {
                // With no ID chosen yet, the first entry the dictionary enumerates becomes current
                // and stays current on later reads.
                if (_currentCamId == Guid.Empty)
                    if (_cameras.Count > 0) _currentCamId = _cameras.First().Key;

                // Throws when the dictionary is empty, since no ID can then match a stored camera.
                if (_cameras.ContainsKey(_currentCamId)) return _cameras[_currentCamId];
                else
                    throw new Exception("No valid camera set as Current in CameraManager");
            }
        }


    }
}
