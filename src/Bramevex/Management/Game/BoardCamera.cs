using UnityEngine;

namespace Bramevex.Management.Game
{
    /// <summary>
    /// The board's camera: zoom within bounds and a position kept over the board. It starts on
    /// the board's centre.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class BoardCamera : MonoBehaviour
    {
        public float minSize = 2f;
        public float maxSize = 15f;
        public float zoomSpeed = 5f;

        /// <summary>
        /// Set while the view is dragged, so the release does not place a dot.
        /// </summary>
        internal bool dragging;

        public Camera Camera
        {
            get { return GetComponent<Camera>(); }
        }

        public bool CanPlaceDot
        {
            get { return !dragging; }
        }

        void Start()
        {
            SetPosition(Vector2.one * (BoardManager.boardSize - 1) / 2f);
        }

        /// <summary>
        /// A positive amount zooms in.
        /// </summary>
        public void Zoom(float amount)
        {
            Camera.orthographicSize = Mathf.Clamp(Camera.orthographicSize - amount * zoomSpeed, minSize, maxSize);
        }

        public void SetPosition(Vector2 position)
        {
            transform.position = new Vector3(Mathf.Clamp(position.x, 0, BoardManager.boardSize), Mathf.Clamp(position.y, 0, BoardManager.boardSize), transform.position.z);
        }
    }
}
