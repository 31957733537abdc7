/*
 * Holds a local frame as an origin and three direction vectors, and normalizes them when it is
 * built. TransformBy moves the origin and all three axes in place. The static helpers work on
 * cloned copies, so their input frames stay unchanged. They build a frame from a point and a
 * normal, rotate a copy of a frame so one axis lies along a normal, rebuild a frame to be
 * orthogonal around its Z axis, and compose the matrix that carries one frame onto another.
 * ShowAxis and RemoveAxis find their arrow meshes through a shared tag string.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System.Drawing;

namespace cymeTo.MethodAlgorithm
{
	/// <summary>
	/// 由三个向量和一个原始点所组成轴系；
	/// 三个向量中，有两个为单位向量，第三个可以是单位向量；局部坐标系的轴可表示为分别为X,Y,Z。
	/// </summary>
	public class Axis
	{
		/// <summary>
		/// The getters return these same objects, so any change a caller makes to a returned point
		/// or vector also changes this frame.
		/// </summary>
		private Point3D _origin;
		private Vector3D _axisX;
		private Vector3D _axisY;
		private Vector3D _axisZ;

		/// <summary>
		/// 原点
		/// </summary>
		public Point3D Origin
		{
			get
			{
				return this._origin;
			}
		}
		/// <summary>
		/// X轴正向
		/// </summary>
		public Vector3D AxisX
		{
			get
			{
				return this._axisX;
			}
		}
		/// <summary>
		/// Y轴正向
		/// </summary>
		public Vector3D AxisY
		{
			get
			{
				return this._axisY;
			}
		}
		/// <summary>
		/// Z轴正向
		/// </summary>
		public Vector3D AxisZ
		{
			get
			{
				return this._axisZ;
			}
		}

		/// <summary>
		/// 用来缓存该轴系的标识
		/// </summary>
		private string _axisGuid = "daihfaskjdhga89234uroqwejf89";

		/// <summary>
		/// 默认构造函数
		/// </summary>
		public Axis() { }

		/// <summary>
		/// 指定原点，X、Y、Z方向构造；X、Y、Z必须为单位向量，且满足右手定则；否则已失去方向意义;
		/// 其中X为X轴方向, Y为Y轴方向，Z为Z轴方向。
		/// </summary>
		/// <param name="origin">原点坐标</param>
		/// <param name="axisX">X轴向</param>
		/// <param name="axisY">Y轴向</param>
		/// <param name="axisZ">Z轴向</param>
		public Axis(Point3D origin, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
		{
			// Normalize runs on the caller's own vectors, and the fields keep those same
			// references.
			try
			{
				//确认为单位向量
				axisX.Normalize();
				axisY.Normalize();
				axisZ.Normalize();


				this._origin = origin;
				this._axisX = axisX;
				this._axisY = axisY;
				this._axisZ = axisZ;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Changes the fields in place, which is why RegenNewAxis and AxisTransformation call it
		/// only on clones.
		/// </summary>
		public void TransformBy(Transformation trans)
		{
			try
			{
				this._origin.TransformBy(trans);

				this._axisX.TransformBy(trans);
				this._axisY.TransformBy(trans);
				this._axisZ.TransformBy(trans);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// 在场景中显示
		/// </summary>
		/// <param name="viewportlayout"></param>
		/// <param name="size"></param>
		public void ShowAxis(ViewportLayout viewportlayout, double size = 5d)
		{
			//x正方向显示
			Mesh axisToDisplayX = Mesh.CreateArrow(this._origin, this._axisX, 0.02, size, 0.15, 1, 16, (Mesh.natureType)5, (Mesh.edgeStyleType)2);
			Mesh axisToDisplayY = Mesh.CreateArrow(this._origin, this._axisY, 0.02, size, 0.15, 1, 16, (Mesh.natureType)5, (Mesh.edgeStyleType)2);
			Mesh axisToDisplayZ = Mesh.CreateArrow(this._origin, this._axisZ, 0.02, size, 0.15, 1, 16, (Mesh.natureType)5, (Mesh.edgeStyleType)2);

			//添加标识方便从场景中取出
			axisToDisplayX.EntityData = _axisGuid;
			axisToDisplayY.EntityData = _axisGuid;
			axisToDisplayZ.EntityData = _axisGuid;

			viewportlayout.Entities.Add(axisToDisplayX, 0, Color.Red);
			viewportlayout.Entities.Add(axisToDisplayY, 0, Color.Green);
			viewportlayout.Entities.Add(axisToDisplayZ, 0, Color.Blue);
		}

		/// <summary>
		/// 从当前场景中取消对本坐标的显示
		/// </summary>
		/// <param name="viewportlayout"></param>
		public void RemoveAxis(ViewportLayout viewportlayout)
		{
			for (int i = 0; i < viewportlayout.Entities.Count; i++)
			{
				Entity entity = viewportlayout.Entities[i];

				if (entity is Mesh && entity.EntityData != null && (entity.EntityData as string) == this._axisGuid)
				{
					viewportlayout.Entities.Remove(entity);
					// Removing an entity shifts the later entities down one place, so stepping
					// back keeps the next one from being skipped.
					i--;
				}
			}

			//框架的Entities发生了变化，为了效果生效需要：Invalid
			viewportlayout.Invalidate();
		}

		/// <summary>
		/// Copies the directions of assyAxis onto a new origin at target, then rotates the copy
		/// about target so that the chosen axis points along normal. For example, axisType 2 with
		/// isNormalPositiveDireciton false turns Z to -normal.
		/// </summary>
		public static Axis RegenNewAxis(Axis assyAxis, Point3D target, Vector3D normal, int axisType = 0, bool isNormalPositiveDireciton = true)
		{
			try
			{
				Axis result = new Axis(target.Clone() as Point3D, assyAxis.AxisX.Clone() as Vector3D, assyAxis.AxisY.Clone() as Vector3D, assyAxis.AxisZ.Clone() as Vector3D);


				Transformation transNow = new Transformation();


				Vector3D udir = null;

				//按根据轴所在方向进行轴线变换
				switch (axisType)
				{
					// Any axisType other than 0, 1 or 2 leaves udir null.
					case 0: udir = assyAxis.AxisX; break;
					case 1: udir = assyAxis.AxisY; break;
					case 2: udir = assyAxis.AxisZ; break;
				}

				transNow.Rotation(udir, normal * (isNormalPositiveDireciton ? 1 : -1), target);
				result.TransformBy(transNow);
				return result;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// 从给定点构造单位矩阵到指定坐标系的转换矩阵
		/// </summary>
		/// <param name="source"></param>
		/// <param name="point"></param>
		/// <param name="normal"></param>
		/// <returns></returns>
		public static Transformation GenerateTransformationWithVector3D(Axis source, Point3D point, Vector3D normal)
		{
			// The X and Y axes of the target frame are the in-plane axes that Plane picks for this
			// normal.
			Plane plane = new Plane(point, normal);
			Axis target = new Axis(plane.Origin,plane.AxisX,plane.AxisY,plane.AxisZ);

			return Axis.AxisTransformation(source, target);
		}

		
		/// <summary>
		/// 返回从当前坐标转换到目标坐标系下在ＣＡＤ里使用的转换矩阵；
		/// 使用时，应当用本坐标系乘转换矩阵，得到目标坐标系；
		/// </summary>
		/// <param name="source">源坐标系</param>
		/// <param name="target">目标坐标系</param>
		/// <returns></returns>
		public static Transformation AxisTransformation(Axis source, Axis target)
		{
			try
			{

				//p*(p2t) = p1

				Axis tempAxis = source.DeepClone();//临时坐标系，用于计算

				// Steps run in order: translate origins together, turn Z onto the target Z, then
				// turn X onto the target X. Each step first moves tempAxis, because the next
				// rotation is measured from the moved axes. Multiplying local on the left makes
				// the product apply the steps in that same order.
				Transformation result = new Transformation();
				result.Identity();

				Transformation local = new Transformation();
				local.Translation(new Vector3D(tempAxis.Origin, target.Origin));
				tempAxis.TransformBy(local);
				result = local * result;



				local = new Transformation();
				local.Rotation(tempAxis.AxisZ, target.AxisZ, tempAxis.Origin);
				tempAxis.TransformBy(local);
				result = local * result;


				local = new Transformation();
				// When both frames are orthonormal, Z is already aligned, so both X axes lie in
				// the same plane and this rotation turns about Z without moving it.
				local.Rotation(tempAxis.AxisX, target.AxisX, tempAxis.Origin);
				tempAxis.TransformBy(local);
				result = local * result;


				return result;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Each vector is cloned so that transforming the copy leaves this frame untouched.
		/// </summary>
		public Axis DeepClone()
		{
			return Axis.DeepClone(this.Origin, this.AxisX, this.AxisY, this.AxisZ);
		}

		public static Axis DeepClone(Point3D origion, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
		{
			Point3D newOri = origion.Clone() as Point3D;
			Vector3D newAx = axisX.Clone() as Vector3D;
			Vector3D newAy = axisY.Clone() as Vector3D;
			Vector3D newAz = axisZ.Clone() as Vector3D;
			return new Axis(newOri, newAx, newAy, newAz);
		}

		/// <summary>
		/// 将一个轴正交化
		/// 以Z为基准，Y在Z所在平面进行正交
		/// </summary>
		/// <param name="oldAxis"></param>
		/// <returns></returns>
		public static Axis OrthogonalizeAxis(Axis oldAxis)
		{
			Vector3D newAxisZ, newAxisY, newAxisX;
			Plane zPlane = new Plane(oldAxis.Origin, oldAxis.AxisZ);
			// Keeps the plane's Z when it points the same way as the old Z, otherwise keeps the
			// old Z.
			newAxisZ = Vector3D.Dot(zPlane.AxisZ, oldAxis.AxisZ) >= 0 ? zPlane.AxisZ : oldAxis.AxisZ;//将Z轴确定为Z平面的Z轴；

			// Drops the part of Y along Z and normalizes the rest, or gives null if the projection
			// fails.
			newAxisY = ProjectToPlane(oldAxis.AxisY, oldAxis.Origin, zPlane);

			//根据YZ 计算X方向；
			newAxisX = Vector3D.Cross(newAxisY, newAxisZ);

			return new Axis(oldAxis.Origin, newAxisX, newAxisY, newAxisZ);
		}

		/// <summary>
		/// 由向量产生一个与指定平面平行的向量；
		/// </summary>
		/// <param name="vec"></param>
		/// <param name="start"></param>
		/// <param name="plane"></param>
		/// <returns></returns>
		private static Vector3D ProjectToPlane(Vector3D vec, Point3D start, Plane plane, bool isNormalize = true)
		{
			try
			{
				// Projecting both ends and joining them keeps only the in-plane part: (1,1,1) on a
				// plane with normal Z gives (1,1,0), normalized to about (0.707,0.707,0).
				Point3D end = start + vec;

				Point3D ps = ProjectToPlane(start, plane);
				Point3D pe = ProjectToPlane(end, plane);
				Vector3D result = new Vector3D(ps, pe);
				if (isNormalize)
				{
					result.Normalize();
				}
				return result;
			}
			catch (Exception)
			{
				return null;
			}

		}

		/// <summary>
		/// 将一点投影到指定平面上
		/// </summary>
		/// <param name="point"></param>
		/// <param name="plane"></param>
		/// <returns></returns>
		private static Point3D ProjectToPlane(Point3D point, Plane plane)
		{
			try
			{
				Point3D ip;
				// A line from the point along the plane normal meets the plane at the foot of the
				// perpendicular.
				if (Utility.LinePlaneIntersection(point, point + plane.AxisZ, plane.Equation, out ip))
				{
					return ip;
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
