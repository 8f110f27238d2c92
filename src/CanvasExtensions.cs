/*
 * Converts a world position to coordinates relative to a canvas's centre. It scales the camera's
 * viewport point (0 to 1 per axis) by the RectTransform's sizeDelta and subtracts half the size;
 * e.g. viewport (0.75, 0.5) on a 1920×1080 canvas gives (480, 0).
 */
using UnityEngine;

public static class CanvasExtensions
{
    public static Vector2 WorldToCanvas(this Canvas canvas,
                                    Vector3 world_position,
                                    Camera camera = null)
    {
        if (camera == null) camera = Camera.main;

        var viewportPosition = camera.WorldToViewportPoint(world_position);
        var canvasRect = canvas.GetComponent<RectTransform>();

        return new Vector2(
        (viewportPosition.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f),
        (viewportPosition.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f));
    }
}
