using UnityEngine;

/// <summary>
/// Value equality on a reference type. Equal vectors format to the same string, so hashing by
/// ToString stays consistent with Equals.
/// </summary>
public class IntVector {
    public readonly int x, y;

	public IntVector(int _x, int _y) {
        x = _x; y = _y;
	}

    public override string ToString() {
        return string.Format("{0}, {1}", x, y);
    }

    public override int GetHashCode() {
        return ToString().GetHashCode();
    }

    public override bool Equals(object obj) {
        IntVector o = obj as IntVector;
        return o != null && o.x == this.x && o.y == this.y;
    }
    
    public static IntVector operator -(IntVector v, IntVector w) { return new IntVector(v.x - w.x, v.y - w.y); }
    public static IntVector operator +(IntVector v, IntVector w) { return new IntVector(v.x + w.x, v.y + w.y); }
    /// <summary>
    /// Dot product. The int overloads scale instead.
    /// </summary>
    public static int operator *(IntVector v, IntVector w) { return v.x*w.x + v.y*w.y; }
    public static IntVector operator *(IntVector v, int mult) { return new IntVector(v.x * mult, v.y * mult); }
    public static IntVector operator *(int mult, IntVector v) { return new IntVector(v.x * mult, v.y * mult); }
    
    /// <summary>
    /// The z part of the 3D cross product, for example (1,0) x (0,1) = 1. Zero means parallel.
    /// </summary>
    public int Cross(IntVector v) {
        return x*v.y - y*v.x;
    }
}

public class LineSegment {
    public readonly IntVector Start;
    public readonly IntVector End;

    public LineSegment(int _sx, int _sy, int _ex, int _ey) {
        this.Start = new IntVector(_sx, _sy);
        this.End = new IntVector(_ex, _ey);
    }

    public override string ToString() {
        return string.Format("{0} - {1}", Start, End);
    }

    public override int GetHashCode() {
        return ToString().GetHashCode();
    }

    public override bool Equals(object obj) {
        LineSegment o = obj as LineSegment;
        return o != null && this.Start.Equals(o.Start) && this.End.Equals(o.End);
    }

    public bool Intersects(LineSegment _other, out IntVector _point) {
        IntVector pos = this.Start,
                         p = _other.Start,
                         r = this.End - this.Start,
                         s = _other.End - _other.Start;
        int crsRS = r.Cross(s);
        int crsPMP_R = (_other.Start - this.Start).Cross(r);
        _point = null;

        // r = end - start where `this` is the grid line and `_other` is the movement line
        // s = _other's end - _other's start
        // P = this's start (in grid coordinates)
        // a = [P] + [`this`]_t[r]
        // b = [_other's start (in grid coordinates)] + u[s]
        // a = b
        // therefore,
        // P + tr = p + us
        // WHERE 0 <= u, t <= 1
        // To find the intersection point x, we need only solve for t.
        // collinear and overlapping means:
        // r x s = 0 and (pos-p) x r = 0
        // parralel and non intersecting means:
        // r x s = 0 and (pos-p) x r != 0

        if (crsRS == 0 && crsPMP_R == 0) {
            // Collinear overlap holds when either start projects within 0 to the squared length of
            // the other segment. _point stays null in that case.
            if ((0 <= (p - pos) * r && (p - pos) * r <= r * r) ||
                (0 <= (pos - p) * s && (pos - p) * s <= s * s)) {
                return true;
            } else { return false; } // collinear, parralel and non intersecting
        } else if (crsRS == 0 && crsPMP_R != 0) {
            return false; // parralel and non intersecting
        } else {
            float t = (float)(p - pos).Cross(s) / crsRS;
            float u = (float)(p - pos).Cross(r) / crsRS;
            if (crsRS != 0 && (0 <= t && t <= 1) && (0 <= u && u <= 1)) {
                _point = pos + new IntVector(Mathf.RoundToInt(t * r.x), Mathf.RoundToInt(t * r.y));
                return true;
            } else { return false; } // non-parralel but non-intersecting
        }
    }
}

public class PathVector {
    public readonly System.Collections.Generic.LinkedList<IntVector> Path;
    public readonly Direction Direction;

    public PathVector(Direction _dir) {
        this.Direction = _dir;
        this.Path = new System.Collections.Generic.LinkedList<IntVector>();
    }

    public override string ToString() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach(IntVector vec in Path) {
            sb.Append(vec.ToString()); sb.Append(" :: ");
        }
        // Drops the trailing separator. An empty path gives an empty string.
        if(sb.Length >= " :: ".Length) { sb.Remove(sb.Length - " :: ".Length, " :: ".Length); }
        return sb.ToString();
    }

    /// <summary>
    /// Accepts any first point, then only points within one step of the last one, diagonals and
    /// repeats included. After (2,3), (3,4) is accepted and (4,3) is rejected.
    /// </summary>
    public bool AddToPath(IntVector _vec) {
        if (_vec == null) { return false; }

        if(Path.Count == 0) {
            Path.AddLast(_vec);
            return true;
        }

        IntVector last = Path.Last.Value;
        if(Mathf.Abs(last.x-_vec.x) <= 1 && Mathf.Abs(last.y-_vec.y) <= 1) {
            Path.AddLast(_vec);
            return true;
        } else { return false; }
    }

    public bool AddToPath(int _x, int _y) { return AddToPath(new IntVector(_x, _y)); }

    public bool ContainsPoint(IntVector _vec) { return ContainsPoint(_vec.x, _vec.y); }

    public bool ContainsPoint(int _x, int _y) {
        return false;
    }
}
