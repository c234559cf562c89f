/*
 * Runs after other updates each frame and eases the camera toward the target's position plus a 2D
 * offset. The goal is clamped to optional horizontal and vertical bounds, and depth is pinned.
 */
using UnityEngine;

namespace Code.Gameplay.Camera
{
    public class CameraFollow : MonoBehaviour
    {
        [SerializeField] private Transform _target;
        [SerializeField] private Vector2 _offset = Vector2.zero;
        [SerializeField] private float _smoothSpeed = 0.125f;
        [SerializeField] private bool _useHorizontalBounds = true;
        [SerializeField] private float _minX = -10f;
        [SerializeField] private float _maxX = 10f;
        [SerializeField] private bool _useVerticalBounds = false;
        [SerializeField] private float _minY = -5f;
        [SerializeField] private float _maxY = 5f;

        private Vector3 _desiredPosition;

        private void LateUpdate()
        {
            if (!_target)
            {
                return;
            }

            _desiredPosition = _target.position + (Vector3)_offset;
            // Depth is fixed at -10 whatever the target's z is, since the offset has no z part.
            _desiredPosition.z = -10f;

            if (_useHorizontalBounds)
            {
                _desiredPosition.x = Mathf.Clamp(_desiredPosition.x, _minX, _maxX);
            }

            if (_useVerticalBounds)
            {
                _desiredPosition.y = Mathf.Clamp(_desiredPosition.y, _minY, _maxY);
            }

            // Lerp closes a fixed fraction of the remaining gap each frame, not each second: at
            // 0.125, an 8-unit gap shrinks to 7 after one frame, so the easing speed follows the
            // frame rate.
            transform.position = Vector3.Lerp(transform.position, _desiredPosition, _smoothSpeed);
        }
    }
}
