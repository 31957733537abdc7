/*
 * Base for dental pieces placed on a target tooth at a position with an axis; it adds these three
 * values to the XML read and write of DentalObjectBase and keeps them in step through transforms
 * and clones. Each override calls the base first, so base attributes are handled before these.
 */
using System;
using System.Xml;
using devDept.Geometry;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
	[Serializable]
	public abstract class CuttingBase : DentalObjectBase
	{
		string targetToothId;
		Point3D position = Point3D.Origin;
		Vector3D axisY = Vector3D.AxisY;

		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);

			// An absent attribute leaves the current value, so an element without Position keeps
			// the origin default.
			var attr = reader["TargetToothId"];
			if (attr != null)
				TargetToothId = attr;

			attr = reader["Position"];
			if (attr != null)
				Position = Point3DExtensions.Parse(attr);

			attr = reader["AxisY"];
			if (attr != null)
				AxisY = Vector3DExtensions.Parse(attr);
		}

		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);

			// Null values are skipped, so a later read of the output leaves those properties at
			// their defaults.
			if (TargetToothId != null)
				writer.WriteAttributeString("TargetToothId", TargetToothId);

			if (Position != null)
				writer.WriteAttributeString("Position", Point3DExtensions.ToString(Position));

			if (AxisY != null)
				writer.WriteAttributeString("AxisY", Vector3DExtensions.ToString(AxisY));
		}

		/// <summary>
		/// 守位的牙齿的Id
		/// </summary>
		public string TargetToothId
		{
			get { return targetToothId; }
			// Unlike Position and AxisY, setting this raises no PropertyChanged.
			set
			{
				targetToothId = value;
			}
		}

		/// <summary>
		/// 固定片的位置。
		/// </summary>
		public Point3D Position
		{
			get { return position; }
			set
			{
				if (position != value)
				{
					position = value;
					OnPropertyChanged("Position");
				}
			}
		}

		/// <summary> 固定片的中轴线 </summary>
		public Vector3D AxisY
		{
			get { return axisY; }
			set
			{
				if (axisY != value)
				{
					axisY = value;
					OnPropertyChanged("AxisY");
				}
			}
		}

		public CuttingBase() : base() { }

		/// <summary> Transformation. </summary>
		public override void TransformBy(Transformation transform)
		{
			// Position and AxisY are transformed in place rather than through their setters, so
			// their change events are raised by hand afterwards.
			base.TransformBy(transform);
			Position.TransformBy(transform);
			AxisY.TransformBy(transform);

			OnPropertyChanged("Position");
			OnPropertyChanged("AxisY");
		}

		public override object Clone()
		{
			var result = (CuttingBase)base.Clone();
			result.TargetToothId = TargetToothId;

			// The clone gets its own copies of the point and vector, so a later in-place
			// TransformBy on one object does not move the other.
			if (Position != null)
				result.Position = (Point3D)Position.Clone();
			if (AxisY != null)
				result.AxisY = (Vector3D)AxisY.Clone();

			return result;
		}
	}
}
