/*
 * Shifts a camera-space center so a marked point lands exactly on the view edge named by location,
 * but only when that point lies within the half-view on that axis. zoom is used as the vertical
 * field of view in degrees.
 */
using UnityEngine;
using System;

[Serializable]
public class OffscreenPoint {
    public enum PointLocation {
        Top,
        Bottom,
        Left,
        Right,
    }

    public PointLocation location;
    public Transform point;

    public Vector3 ApplyOffScreen(Vector3 center, Transform transform, float zoom, float aspect) {
        switch (location) {
            case PointLocation.Right:
                center = ApplyOffScreenX(center, transform, zoom, aspect, 1.0f);
                break;
            case PointLocation.Left:
                center = ApplyOffScreenX(center, transform, zoom, aspect, -1.0f);
                break;
            case PointLocation.Top:
                center = ApplyOffScreenY(center, transform, zoom, 1.0f);
                break;
            case PointLocation.Bottom:
                center = ApplyOffScreenY(center, transform, zoom, -1.0f);
                break;
        }
        return center;
    }

    private Vector3 ApplyOffScreenX(Vector3 center, Transform transform, float zoom, float aspect, float sign) {
        Vector3 posCamera = transform.InverseTransformPoint(point.position);
        float length = sign * (posCamera.x - center.x);
        // widthHalf is the frustum half-width at the point's depth. For example, with widthHalf 5,
        // point x 2 and center x 0, Right moves center x to -3, which puts the point 5 right of
        // center.
        float widthHalf = posCamera.z * Mathf.Tan((zoom * 0.5f) * Mathf.Deg2Rad) * aspect;
        // A point already beyond the half-width, or behind the camera (negative half-width),
        // leaves center unchanged.
        if ( widthHalf < Mathf.Abs(length)) return center;

        center.x += sign * (length - widthHalf);
        return center;
    }

    private Vector3 ApplyOffScreenY(Vector3 center, Transform transform, float zoom, float sign) {
        Vector3 posCamera = transform.InverseTransformPoint(point.position);
        float length = sign * (posCamera.y - center.y);
        float heightHalf = posCamera.z * Mathf.Tan((zoom * 0.5f) * Mathf.Deg2Rad);
        if ( heightHalf < Mathf.Abs(length)) return center;

        center.y += sign * (length - heightHalf);
        return center;
    }
}
