/*
 * Flies a keno ball from a fixed start point to a target along a cubic Bézier curve.
 * StartAnimation places both middle control points on one point, raised off the straight path by
 * an amount that grows with horizontal distance. FixedUpdate then advances along the curve until
 * the ball is near the target. ResetKenoBall hides the ball and clears its state so StartAnimation
 * can run again.
 */
using UnityEngine;
using DG.Tweening;
public class KenoBallController : MonoBehaviour {
    bool isAnimating = false;
    bool ballReachedDestination = false;

    /// <summary>
    /// p0 is the start, p3 the destination, and p1 and p2 always hold the same raised control
    /// point.
    /// </summary>
    Vector3 p0, p1, p2, p3;
    Vector3 destination = Vector3.zero;
    Vector3 ballStartPosition = new Vector3(-1.0f, -4.7f, 0f);
    Vector3 vectorP = new Vector3(0, 0, 1);

    float curveStep = 0;
    float ballElevationHeight = 2f;

    public bool IsAnimating
    {
        get { return isAnimating; }
    }

    public bool BallReachedDestination
    {
        get { return ballReachedDestination; }
    }

    public void StartAnimation(Vector3 target)
    {
        destination = target;
        gameObject.SetActive(true);
        isAnimating = true;
        ballReachedDestination = false;

        p0 = ballStartPosition;
        p3 = destination;

        // For example, a target at x = 3 from the start at x = -1 gives a height of 1 + 4 * 0.2 =
        // 1.8.
        ballElevationHeight = 1 + Mathf.Abs(p0.x - p3.x) * 0.2f;

        // Crossing with (0,0,1) maps (x, y, 0) to (y, -x, 0). Choosing the vector that points
        // toward negative x means the offset always has a positive y part, whichever side the
        // target is on. When the x values are equal, Mathf.Sign(0) returns 1, and the offset
        // becomes purely sideways.
        if(Mathf.Sign(p0.x - p3.x)<0)
        {
            Vector3 p03Vector = p0 - p3;
            Vector3 middle = p3 + p03Vector / 2;
            p1 = middle + (Vector3.Normalize(Vector3.Cross(p03Vector, vectorP)) * ballElevationHeight);
        }
        else
        {
            Vector3 p30Vector = p3 - p0;
            Vector3 middle = p0 + p30Vector / 2;
            p1 = middle + (Vector3.Normalize(Vector3.Cross(p30Vector, vectorP)) * ballElevationHeight);
        }
        p2 = p1;
        curveStep = 0;
    }

    public void ResetKenoBall()
    {
        p0 = p1 = p2 = p3 = Vector3.zero;
        gameObject.SetActive(false);
        transform.position = ballStartPosition;
        transform.rotation = Quaternion.identity;
        isAnimating = false;
        ballReachedDestination = false;
    }

    private void FixedUpdate()
    {
        if (isAnimating && !ballReachedDestination)
        {
            // The curve parameter reaches 1 when curveStep reaches 70; at 80 units per second that
            // takes about 0.875 seconds.
            float t = curveStep / 70;
            Vector3 nextPosition = CalculateBezierPoint(t, p0, p1, p2, p3);
            // A lerp factor of 1 returns nextPosition itself, so the ball sits exactly on the
            // curve point.
            transform.position = Vector3.Lerp(transform.position, nextPosition, 1);
            curveStep+= 80 * Time.deltaTime;

            // The ball counts as arrived within 0.4 units of the target, which stops any further
            // movement.
            if(Vector3.Distance(destination,transform.position) <= 0.4f)
            {
                ballReachedDestination = true;
            }
        }
        
    }

    /// <summary>
    /// Standard Bernstein form of a cubic Bézier. At t = 0.5 the weights are 0.125, 0.375, 0.375
    /// and 0.125; with p1 equal to p2 this gives 0.125·(p0+p3) + 0.75·p1.
    /// </summary>
    private Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1f - t;
        float t2 = t * t;
        float u2 = u * u;
        float u3 = u2 * u;
        float t3 = t2 * t;

        Vector3 point = u3 * p0;
        point += 3 * u2 * t * p1;
        point += 3 * u * t2 * p2;
        point += t3 * p3;
        return point;
    }
}
