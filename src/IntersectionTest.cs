/*
 * Detects whether two rotated rectangles on the ground plane overlap and which side of the first
 * one was hit. CollisionData turns a centre, half extents and a rotation into four x–z corners;
 * GetCollisionPoint crosses every edge of one rectangle with every edge of the other, averages the
 * crossing points and hands the average to FindCollisionType for classification.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class IntersectionTest {

    private static List<Vector2> collisionPoints = new List<Vector2>();

    public static bool GetCollisionPoint(CollisionData data1, CollisionData data2, out Vector2 averageCollisionPoint, out CollisionType collisionType) {
        averageCollisionPoint = Vector2.zero;
        collisionType = CollisionType.NONE;
        // Centres farther than 10 units apart on x–z return false before any edge test; height is
        // ignored.
        if (Vector2.Distance(new Vector2(data1.position.x, data1.position.z), new Vector2(data2.position.x, data2.position.z)) > 10f) {
            return false;
        }
        collisionPoints.Clear();
        // 16 edge pairs; (i + 1) % 4 closes each rectangle from corner 3 back to corner 0. A
        // rectangle lying wholly inside the other crosses no edge and yields false.
        for (int i = 0; i < 4; i++) {
            for (int j = 0; j < 4; j++) {
                Vector2 intersectionPoint;
                float intersectionFactor = 0f;
                if (IsLineIntersecting(
                    data1.coordinates[i],
                    data1.coordinates[(i + 1) % 4],
                    data2.coordinates[j],
                    data2.coordinates[(j + 1) % 4],
                    out intersectionPoint,
                    out intersectionFactor)) {
                    collisionPoints.Add(intersectionPoint);
                }
            }
        }

        if (collisionPoints.Count > 0) {
            for (int i = 0; i < collisionPoints.Count; i++) {
                averageCollisionPoint += collisionPoints[i];
            }

            averageCollisionPoint /= collisionPoints.Count;

            collisionType = FindCollisionType(data1, averageCollisionPoint);
            return true;
        }
        return false;
    }

    public static float DistanceToLine(Vector2 linePnt, Vector2 lineDir, Vector2 pnt) {
        // Projects pnt onto the line and returns the perpendicular distance. Example: a line
        // through (0, 0) with direction (2, 0) and the point (3, 4) give d = 3, foot (3, 0) and
        // distance 4.
        lineDir.Normalize();//this needs to be a unit vector
		Vector2 v = pnt - linePnt;
        float d = Vector3.Dot(v, lineDir);
        return Vector2.Distance(linePnt + lineDir * d, pnt);
    }

    static CollisionType FindCollisionType(CollisionData data, Vector2 position) {
        float leftDistance = DistanceToLine(
            data.coordinates[2],
            data.coordinates[3] - data.coordinates[2],
            position);

        float frontDistance = DistanceToLine(
            data.coordinates[3],
            data.coordinates[0] - data.coordinates[3],
            position);

        // Left and front are measured directly; right and back are the width or length minus them,
        // which holds for a point between the opposite edges. Example with halfWidth 1, halfLength
        // 2 and a point at local (0.8, 0.5): left 1.8, front 1.5, right 0.2, back 2.5, so the
        // front branch runs and RIGHT is returned.
        float rightDistance = data.halfWidth * 2 - leftDistance;
        float backDistance = data.halfLength * 2 - frontDistance;

        if (frontDistance < backDistance) {
            if (leftDistance < frontDistance && leftDistance < rightDistance) {
                return CollisionType.LEFT;
            } else if (rightDistance < frontDistance) {
                return CollisionType.RIGHT;
            } else {
                return CollisionType.FRONT;
            }
        }

        if (leftDistance < backDistance && leftDistance < rightDistance) {
            return CollisionType.LEFT;
        } else if (rightDistance < backDistance) {
            return CollisionType.RIGHT;
        } else {
            return CollisionType.BACK;
        }
    }
}

public class CollisionData {
    public Vector3 position;
    /// <summary>
    /// At rotation zero, corner 0 is front-right (+x, +z), 1 is back-right, 2 is back-left and 3 is
    /// front-left; FindCollisionType relies on edge 2–3 being the left side and edge 3–0 the front.
    /// </summary>
    public Vector2[] coordinates = new Vector2[4];
    public float halfLength;
    public float halfWidth;
    public float rotation;

    public CollisionData(Vector3 position, float halfWidth, float halfLength, float rotation) {
        this.position = position;
        this.halfWidth = halfWidth;
        this.halfLength = halfLength;
        this.rotation = rotation;

        // Rotation is taken in radians and applied negated, so π/2 moves the front-right corner to
        // (halfLength, -halfWidth) from the centre, turning forward (+z) toward +x.
        float cos = Mathf.Cos(-rotation);
        float sin = Mathf.Sin(-rotation);

        coordinates[0] = new Vector2(halfWidth * cos - halfLength * sin + position.x, halfWidth * sin + halfLength * cos + position.z);
        coordinates[1] = new Vector2(halfWidth * cos + halfLength * sin + position.x, halfWidth * sin - halfLength * cos + position.z);
        coordinates[2] = new Vector2(-halfWidth * cos + halfLength * sin + position.x, -halfWidth * sin - halfLength * cos + position.z);
        coordinates[3] = new Vector2(-halfWidth * cos - halfLength * sin + position.x, -halfWidth * sin + halfLength * cos + position.z);
    }

    /// <summary>
    /// Same corner math as the constructor, refilling the existing array so one instance can be
    /// updated in place.
    /// </summary>
    public void SetData(Vector3 position, float halfWidth, float halfLength, float rotation) {
        this.position = position;
        this.halfWidth = halfWidth;
        this.halfLength = halfLength;
        this.rotation = rotation;

        float cos = Mathf.Cos(-rotation);
        float sin = Mathf.Sin(-rotation);

        coordinates[0] = new Vector2(halfWidth * cos - halfLength * sin + position.x, halfWidth * sin + halfLength * cos + position.z);
        coordinates[1] = new Vector2(halfWidth * cos + halfLength * sin + position.x, halfWidth * sin - halfLength * cos + position.z);
        coordinates[2] = new Vector2(-halfWidth * cos + halfLength * sin + position.x, -halfWidth * sin - halfLength * cos + position.z);
        coordinates[3] = new Vector2(-halfWidth * cos - halfLength * sin + position.x, -halfWidth * sin + halfLength * cos + position.z);
    }
}
