using UnityEngine;

/// <summary>
/// Reads how the first two touches move: turnAngleDelta is the signed change, in degrees since the
/// last frame, of the angle of the line through them.
/// </summary>
public static class MouvementTypeDetector
{
    public static float turnAngleDelta;

    public static void Calculate()
    {
        turnAngleDelta = 0;
        if (Input.touchCount < 2)
        {
            return;
        }

        Touch touch1 = Input.GetTouch(0);
        Touch touch2 = Input.GetTouch(1);
        Vector2 last1 = touch1.position - touch1.deltaPosition;
        Vector2 last2 = touch2.position - touch2.deltaPosition;

        float angle = Angle(touch1.position, touch2.position);
        float lastAngle = Angle(last1, last2);
        turnAngleDelta = angle - lastAngle;
        // The shorter way round: a turn through the ±180 line stays small.
        if (turnAngleDelta > 180f)
        {
            turnAngleDelta -= 360f;
        }
        else if (turnAngleDelta < -180f)
        {
            turnAngleDelta += 360f;
        }
    }

    private static float Angle(Vector2 from, Vector2 to)
    {
        return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
    }
}
