/*
 * Walks the integer grid cells between two endpoints with Bresenham's algorithm, calling the plot
 * callback for each cell and stopping as soon as it returns false.
 */
using UnityEngine;

public class BresenhamLine {

    // lhs = left hand side
    // rhs = right hand side
    private static void Swap(ref int lhs, ref int rhs) {
        int tmp = lhs;
        lhs = rhs;
        rhs = tmp;
    }

    public delegate bool PlotFunction(int x, int y);

    public static void Line(int x0, int y0, int x1, int y1, PlotFunction plot) {
        // Steep lines swap x and y so the loop always steps along the longer axis, plotting one
        // cell per step.
        bool trueIfSteep = Mathf.Abs(y1-y0) > Mathf.Abs(x1-x0);
        if(trueIfSteep) {
            Swap(ref x0, ref y0);
            Swap(ref x1, ref y1);
        }
        // Endpoints are swapped so x increases, so cells may be plotted from the second point back
        // to the first.
        if(x0 > x1) {
            Swap(ref x0, ref x1);
            Swap(ref y0, ref y1);
        }
        int deltaX = x1 - x0;
        int deltaY = Mathf.Abs(y1 - y0);
        int error = deltaX / 2;
        int yStep = (y0 < y1) ? 1 : -1;
        int y = y0;
        for(int x = x0; x <= x1; ++x) {
            bool continueIfTrue = trueIfSteep ? plot(y, x) : plot(x, y);
            if(!continueIfTrue) { return; }
            error = error - deltaY;
            if(error < 0) {
                y = y + yStep;
                error = error + deltaX;
            }
        }
    }
}
