using System;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

using devDept.Geometry;
using cymeTo.Core.Extensions;


namespace cyleLio.Core.Model
{
	/// <summary>
	/// 牙龈
	/// </summary>
	[Serializable]
	public class Gingiva : DentalObjectBase
	{
		Point3D[] jointPoints;
		Plane basePlane;

		DentalUpperLowerKind location;

		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);

			// Points are separated by '|', and each one is parsed by Point3DExtensions.
			var attr = reader["JointPoints"];
			if (attr != null)
				JointPoints = attr.Split('|').Select(p => Point3DExtensions.Parse(p)).ToArray();

			attr = reader["BasePlane"];
			if (attr != null)
				BasePlane = PlaneExtensions.Parse(attr);
		}

		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);

			if (JointPoints != null)
				writer.WriteAttributeString("JointPoints", string.Join("|", JointPoints.Select(p => Point3DExtensions.ToString(p))));
			if (BasePlane != null)
				writer.WriteAttributeString("BasePlane", PlaneExtensions.ToString(BasePlane));
		}


		public Point3D[] JointPoints
		{
			get { return jointPoints; }
			set
			{   //考虑到新生成的jointPoints 可能与以前的jointPoints是同一个对象实例
				//这种情况不会触发 PropertyChanged event                
				if (jointPoints != value)
				{
					jointPoints = value;
					OnPropertyChanged("JointPoints");
				}
			}
		}

		public Plane BasePlane
		{
			get { return basePlane; }
			set
			{
				if (basePlane != value)
				{
					basePlane = value;
					OnPropertyChanged("BasePlane");
				}
			}
		}

		public DentalUpperLowerKind Location
		{
			get { return location; }
			set
			{
				if (location != value)
				{
					location = value;
					OnPropertyChanged("Location");
				}
			}
		}

		public Gingiva() : base()
		{ }

		/// <summary> 对点进行变换 </summary>
		/// <param name="transform"> Transformation. </param>
		public override void TransformBy(Transformation transform)
		{
			base.TransformBy(transform);

			// Points are transformed in place; the array reference stays the same.
			if (JointPoints != null)
				for (int i = 0; i < JointPoints.Length; i++)
					JointPoints[i].TransformBy(transform);

			// Notifications are raised even when JointPoints or BasePlane is null.
			OnPropertyChanged("JointPoints");

			if (BasePlane != null)
				BasePlane.TransformBy(transform);

			OnPropertyChanged("BasePlane");
		}

		public override object Clone()
		{
			Gingiva result = (Gingiva)base.Clone();

			if (JointPoints != null)
				result.JointPoints = JointPoints.Select(p => p == null ? null : (Point3D)p.Clone()).ToArray();

			if (BasePlane != null)
				result.BasePlane = (Plane)BasePlane.Clone();

			return result;
		}
	}
}
