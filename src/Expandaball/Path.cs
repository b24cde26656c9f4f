/*
 * Represents a closed ring of ControlPoints and edits it: inserting a point on the nearest edge,
 * removing a point by index, finding the nearest point, and deep cloning. The last point connects
 * back to the first, so each index i has an edge to (i+1) modulo the length. Every edit replaces
 * the points array with a new one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Expandaball {
	[System.Serializable]
	public class Path : System.ICloneable {
		public ControlPoint[] points;

		public int Length {
			get {
				return points.Length;
			}
		}

		public Path() {
			points = new ControlPoint[0];
		}

		public Path(Vector3[] pts) {
			points = new ControlPoint[pts.Length];
			for (int i = 0; i < points.Length; i++) {
				points[i] = new ControlPoint(pts[i]);
			}
		}

		/// <summary>
		/// Inserts a new ControlPoint with the given position
		/// </summary>
		/// <param name="position"></param>
		/// <returns>The index of the inserted point</returns>
		public int InsertPoint(Vector3 position) {
			float min = float.MaxValue;
			int index = 0;

			for (int i = 0; i < points.Length; i++) {
				// The modulo wraps the last edge back to point 0; with a single point, this
				// measures the distance to that point itself.
				float d = MinimumDistance(points[i].Position, points[(i + 1) % points.Length].Position, position);
				if (d < min) {
					min = d;
					index = i;
				}
			}

			// Inserting after the start of the closest edge places the point between that edge's
			// ends. Example: with 3 points and nearest edge 2→0, index is (2+1)%3 = 0. The new
			// point goes at the front, which on the ring lies between the last point and the
			// first. An empty path inserts at 0.
			index = points.Length > 0 ? (index + 1) % points.Length : 0;
			InsertPoint(index, position);

			return index;
		}

		public void InsertPoint(int index, Vector3 position) {
			ControlPoint point = new ControlPoint(position);
			List<ControlPoint> list = new List<ControlPoint>(points);
			list.Insert(index, point);
			points = list.ToArray();
		}

		public void RemovePoint(int index) {
			List<ControlPoint> list = new List<ControlPoint>(points);
			list.RemoveAt(index);
			points = list.ToArray();
		}

		public int GetNearest(Vector3 position) {
			float minDist = float.MaxValue;
			int nearest = 0;

			for (int i = 0; i < points.Length; i++) {
				ControlPoint cp = points[i];
				// Squared distance is enough to compare points and skips the square root; an empty
				// path returns 0.
				float dist = Vector3.SqrMagnitude(position - cp.Position);
				if (dist < minDist) {
					minDist = dist;
					nearest = i;
				}
			}

			return nearest;
		}

		/// <summary>
		/// Calculates the minimum distance between a line segment and a point
		/// </summary>
		private static float MinimumDistance(Vector3 a, Vector3 b, Vector3 p) {
			Vector3 ap = p - a;
			Vector3 ab = (b - a).normalized;
			float ab_mag = (b - a).magnitude;

			// d is the length of ap projected onto the edge. Below 0 the closest spot is a; past
			// the edge length it is b; otherwise it is the foot of the perpendicular. If a equals
			// b, the normalized vector is zero, so d is 0 and the result is the distance to a.
			float d = Vector3.Dot(ab, ap);

			if (d < 0) {
				return Vector3.Distance(a, p);
			} else if (d > ab_mag) {
				return Vector3.Distance(b, p);
			} else {
				ab *= d;
				Vector3 c = a + ab;
				return Vector3.Distance(c, p);
			}
		}

		public object Clone() {
			Path clone = new Path();
			clone.points = new ControlPoint[points.Length];
			for (int i = 0; i < clone.points.Length; i++) {
				// Each point is cloned, so edits to the copy's points leave the original's points
				// untouched.
				clone.points[i] = (ControlPoint)points[i].Clone();
			}
			return clone;
		}
	}
}
