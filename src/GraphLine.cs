/*
 * Moves a GraphRenderer's samples along a Line's path: Start flattens the path into segments and
 * records each vertex's fraction of total arc length, then installs F as the graph function. F
 * shifts each sample parameter by level time times speed and wraps it into [0, 1), so the samples
 * drift along the line and loop.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(GraphRenderer))]
public class GraphLine : MonoBehaviour {
    public Line line;
    GraphRenderer graph;
    Waypoint[] waypoints;
    public float speed = 0.01f;

    void Awake() {
        graph = GetComponent<GraphRenderer>();
        
        if (line == null) {
            line = GetComponent<Line>();
            
            if (line == null) {
                line = transform.parent.GetComponent<Line>();
            }
        }
        
        if (line == null) {
            Debug.LogWarning("GraphLine missing line to graph. Disabling.", this);
            enabled = false;
        }
    }
    
    void Start() {
        // calculate waypoints
        
        List<Vector2> points = Line.BezierToSegmented(line.path, line.bezierCurveResolution);
        
        float totalDistance = 0;
        Vector2 previous = points[0];
        for (int i = 1; i < points.Count; i++) {
            Vector2 curr = points[i];
            totalDistance += Vector2.Distance(previous, curr);
            previous = curr;
        }
        
        waypoints = new Waypoint[points.Count];

        float sumDistance = 0;
        previous = points[0];
        float t;
        
        t = 0;
        waypoints[0] = new Waypoint(t, previous);
        
        
        for (int i = 1; i < points.Count; i++) {
            Vector2 curr = points[i];
            sumDistance += Vector2.Distance(previous, curr);
            // t is normalised cumulative distance, so the first waypoint has t 0 and the last has
            // t 1; points (0,0), (3,0), (3,4) give a total of 7 and t values 0, 3/7 and 1.
            t = sumDistance / totalDistance;
            waypoints[i] = new Waypoint(t, curr);
            previous = curr;
        }
        
        graph.GraphFunction = F;
    }
    
    Vector3 F(float t) {
        t += Time.timeSinceLevelLoad*speed;
        // Wrapping keeps t below 1, so the scan below stops at or before the last waypoint, whose
        // t is 1.
        t -= Mathf.Floor(t);
        
        int i = 0;
        Waypoint wp0, wp1;
        wp0 = wp1 = waypoints[0];
        while (wp1.t < t) {
            i++;
            wp0 = wp1;
            wp1 = waypoints[i];
        }
        
        // With the waypoints above and t = 0.5 the pair is 3/7 and 1, overT = 0.125, giving (3,
        // 0.5), which is 3.5 of the path's 7 units.
        float overT = Mathf.InverseLerp(wp0.t, wp1.t, t);
        return Vector2.Lerp(wp0.point, wp1.point, overT);
    }
}

struct Waypoint {
    public float t;
    public Vector2 point;
    
    public Waypoint(float t, Vector2 point) {
        this.t = t;
        this.point = point;
    }
}
