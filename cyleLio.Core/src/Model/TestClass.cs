/*
 * Gathers curves, grouped points and loose points in shared static lists and draws them into a
 * viewport as colored debug entities on layer 0. Init replaces all three lists with empty ones.
 * OutPut draws curves and loose points in red and marks each grouped point with a joint whose
 * color depends on its place in the group. ClearPoint removes joints again.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;
using devDept.Eyeshot;
using System.Drawing;
namespace cyleLio.Core.Model
{
    public class TestClass
    {
        public  static  List<ICurve> curves = new List<ICurve>();
        public  static List<Point3D> points = new List<Point3D>();
        public  static List<List<Point3D>> ppoints = new List<List<Point3D>>();
        public static void Init()
        {
            curves = new List<ICurve>();
            ppoints = new List<List<Point3D>>();
            points = new List<Point3D>();
        }

        public  static void OutPut(ViewportLayout viewport)
        {

            for (int i = 0; i < curves.Count; i++)
            {
                // Each curve is passed on as a Curve and drawn in red.
                viewport.Entities.Add(curves[i] as Curve, 0, System.Drawing.Color.Red);
            }


            for (int i = 0; i < ppoints.Count; i++)
            {
                for (int j = 0; j < ppoints[i].Count; j++)
                {
                    // Each point becomes a joint of radius 0.2; a six-point group, for example,
                    // gets blue, red, yellow, green, pink, pink, since every point from the fifth
                    // on is pink.
                    Joint joint = new Joint(ppoints[i][j], 0.2);

                    if (joint!=null)
                    {
                        if(j==0)
                        viewport.Entities.Add(joint, 0, System.Drawing.Color.Blue);

                        else if (j == 1)
                            viewport.Entities.Add(joint, 0, System.Drawing.Color.Red);
                        else if (j == 2)
                            viewport.Entities.Add(joint, 0, System.Drawing.Color.Yellow);
                        else if (j == 3)
                            viewport.Entities.Add(joint, 0, System.Drawing.Color.Green);
                        else
                            viewport.Entities.Add(joint, 0, System.Drawing.Color.Pink);

                    }
                }
            }


            for (int i = 0; i < points.Count; i++)
            {
                Joint joint = new Joint(points[i], 0.2);
                viewport.Entities.Add(joint, 0, System.Drawing.Color.Red);
            }
        }

        public static void ClearPoint(ViewportLayout viewPort)
        {
            // Matches by type, so every Joint in the viewport is removed whatever added it, while
            // curves drawn by OutPut remain.
            viewPort.Entities.RemoveAll(item => item is Joint);
        }
    }
}
