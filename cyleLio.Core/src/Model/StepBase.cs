/*
 * Stores the state of one treatment plan step and reads and writes it as XML. The stored state is
 * per-tooth treat infos, step flags, gingiva UV strings, planes, widths, tooth cuts and removal
 * amounts. Most properties raise PropertyChanged when their value changes. IsKey and IsInitial
 * copy their value onto each ToothTreatInfo, and setting IsFinal to true also sets IsKey. The
 * transformation methods build a Transformation for each tooth: either its stored
 * RealTransformation, or its translation times its rotation about the tooth position, optionally
 * scaled. Some of these methods write the built matrix back into RealTrans.
 * OnDentalTreatmentStepSubmitted asks the subclass for the order type and then runs the plan's
 * denture through GetTransformationDictionary to refresh those cached matrices.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using cymeTo.Core.Extensions;
using cymeTo.Algorithm3D;
using cyleLio.Model;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System;
using System.Diagnostics;

namespace cyleLio.Core.Model
{
	#region 胶状牙整形(牙齿调整步骤)
	/// <summary>
	/// Subclasses supply Clone and GetOrderTypeWithStep. The XML reader and writer in this class
	/// cover only the fields declared here.
	/// </summary>
	public abstract class StepBase : ModelBase, ICloneable, IXmlSerializable
	{
		protected StepBase()
		{
		}

		#region ICloneable 成员


		public abstract object Clone();

		#region 成员字段

		/// <summary>
		/// Each new step gets its own GUID string, so steps built in memory have distinct Ids.
		/// ReadXml replaces it when the element carries an Id attribute.
		/// </summary>
		private string id = Guid.NewGuid().ToString();

		private bool isInitial;
		private bool isKey;
		private bool isFinal;
		private bool isOver;
		private bool isJump;
		private string keyFrameName = string.Empty;
		/// <summary>
		/// Stays empty until it is read from XML or the TypeName getter first runs, which then
		/// fills it with the runtime class name.
		/// </summary>
		private string typeName = string.Empty;
		/// <summary>
		/// Indexed by tooth position. The transformation methods read upper tooth i at index i and
		/// lower tooth i at i plus a Dent count, so the collection must be at least that long
		/// before they run.
		/// </summary>
		protected ObservableCollection<ToothTreatInfo> treatInfos;
		/// <summary>
		/// WriteXml does not write this flag, so a loaded step starts with it false.
		/// </summary>
		private bool isGingivaCompleted;
		private OrderType stepOrderType;
		/// <summary>
		/// Created on the first read of AddedIPRs. WriteXml writes neither this collection nor
		/// removedIPRIds.
		/// </summary>
		private ObservableCollection<IPR> addedIPRs;
		private ObservableCollection<string> removedIPRIds;
		private List<MaxIPRSiteValueInfo> maxIPRSiteValueInfoSet;
		private List<double> upperWidth;
		private List<double> lowerWidth;
		private string upperGingivaUV;
		private string lowerGingivaUV;
		private devDept.Geometry.Plane upperPlane;
		private devDept.Geometry.Plane lowerPlane;
		/// <summary>
		/// Saved as row-ordered matrix text and read back through
		/// ToothTreatInfo.ParseTransformation.
		/// </summary>
		private devDept.Geometry.Transformation jumpTransformation;
		private List<ToothCutsModelBase> upperToothCuts;
		private List<ToothCutsModelBase> lowerToothCuts;
		private List<RemovalAmountModel> upperRemovalAmount;
		private List<RemovalAmountModel> lowerRemovalAmount;

		#endregion
		#endregion
		#region IXmlSerializable 成员

		/// <summary>
		/// For an IXmlSerializable type the schema is not used, and null is the usual return value.
		/// </summary>
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(System.Xml.XmlReader reader)
		{
			// XmlSerializer's reader path (an InsertCompareStep in a plan's Steps) goes through the
			// XElement overload below; DentalTreatmentStep has its own reader.
			reader.MoveToContent();
			// XNode.ReadFrom consumes the whole element, end tag included, which leaves the reader
			// past it as the outer serializer expects. The cast needs MoveToContent to have
			// stopped on an element.
			ReadXml((XElement)XNode.ReadFrom(reader));
		}
		/// <summary>
		/// Missing attributes and child elements leave the current values untouched, so a fresh
		/// step keeps its constructor defaults (a new GUID Id and false flags). Bool attributes go
		/// through bool.Parse, so a value other than True or False, in any letter case, throws
		/// FormatException.
		/// </summary>
		public void ReadXml(XElement element)
		{
			if (element == null) return;

			// Attributes are applied before child elements. On a fresh step the IsKey and
			// IsInitial setters therefore find TreatInfos null and push nothing, and each
			// ToothTreatInfo keeps whatever its own ReadXml gives it.
			if (element.HasAttributes)
			{
				XAttribute at;
				at = element.Attribute("Id");
				if (at != null)
					this.Id = at.Value;
				at = element.Attribute("KeyFrameName");
				if (at != null)
					this.KeyFrameName = at.Value;
				at = element.Attribute("IsKey");
				if (at != null)
					this.IsKey = bool.Parse(at.Value);
				at = element.Attribute("IsJump");
				if (at != null)
					this.IsJump = bool.Parse(at.Value);
				at = element.Attribute("IsFinal");
				if (at != null)
					this.IsFinal = bool.Parse(at.Value);
				at = element.Attribute("IsInitial");
				if (at != null)
					this.IsInitial = bool.Parse(at.Value);
				at = element.Attribute("IsOver");
				if (at != null)
					this.IsOver = bool.Parse(at.Value);
				// The value is the enum's integer, matching how WriteXml emits it.
				at = element.Attribute("StepOrderType");
				if (at != null)
					this.StepOrderType = (OrderType)at.Value.ToInt32();
				// This assigns the field because TypeName has no setter. An empty value lets the
				// getter fall back to the class name.
				at = element.Attribute("TypeName");
				if (at != null)
					this.typeName = at.Value;
				at = element.Attribute("UpperGingivaUV");
				if (at != null)
					this.UpperGingivaUV = at.Value;
				at = element.Attribute("LowerGingivaUV");
				if (at != null)
					this.LowerGingivaUV = at.Value;
				// On write, plane text comes from PlaneExtensions.ToString; the string Parse
				// extension turns it back into a plane here.
				at = element.Attribute("UpperPlane");
				if (at != null)
					this.UpperPlane = at.Value.Parse();
				at = element.Attribute("LowerPlane");
				if (at != null)
					this.LowerPlane = at.Value.Parse();
				at = element.Attribute("JumpTransformation");
				if (at != null)
					this.JumpTransformation = ToothTreatInfo.ParseTransformation(at.Value);
			}
			if (element.HasElements)
			{
				XElement ele;
				// Read items are appended to any collection already present, so reading the same
				// XML twice into one step doubles TreatInfos. An empty TreatInfos element still
				// leaves a non-null, empty collection.
				ele = element.Element("TreatInfos");
				if (ele != null)
				{
					if (this.TreatInfos == null)
						this.TreatInfos = new ObservableCollection<ToothTreatInfo>();
					if (ele.HasElements)
					{
						var ls = from e in ele.Elements("ToothTreatInfo")
								 select e;
						foreach (XElement e in ls)
						{
							ToothTreatInfo info = new ToothTreatInfo();
							info.ReadXml(e);
							this.TreatInfos.Add(info);
						}
					}
				}
				ele = element.Element("MaxIPRSiteValueInfoSet");
				if (ele != null)
				{
					if (this.MaxIPRSiteValueInfoSet == null)
						this.MaxIPRSiteValueInfoSet = new List<MaxIPRSiteValueInfo>();
					foreach (XElement e in ele.Elements("MaxIPRSiteValueInfo"))
					{
						// Any entry the factory returns as null is skipped instead of being added.
						MaxIPRSiteValueInfo info = MaxIPRSiteValueInfo.GetInstanceFromXElement(e);
						if (info != null)
							this.MaxIPRSiteValueInfoSet.Add(info);
					}
				}

				ele = element.Element("UpperWidth");
				if (ele != null)
				{
					if (this.UpperWidth == null)
						this.UpperWidth = new List<double>();
					if (ele.HasElements)
					{
						var ls = from e in ele.Elements("double")
								 select e;
						foreach (XElement e in ls)
						{
							double r = e.Value.ToDouble();
							this.UpperWidth.Add(r);
						}
					}
				}

				ele = element.Element("LowerWidth");
				if (ele != null)
				{
					if (this.LowerWidth == null)
						this.LowerWidth = new List<double>();
					if (ele.HasElements)
					{
						var ls = from e in ele.Elements("double")
								 select e;
						foreach (XElement e in ls)
						{
							double r = e.Value.ToDouble();
							this.LowerWidth.Add(r);
						}
					}
				}
				// This assigns the field directly. As with the lists above, existing entries stay
				// and the read ones are appended.
				ele = element.Element("UpperToothCuts");
				if (ele != null)
				{
					if (this.upperToothCuts == null)
						this.upperToothCuts = new List<ToothCutsModelBase>();
					if (ele.HasElements)
					{
						var ls = from e in ele.Elements("ToothCutsModelBase")
								 select e;
						foreach (XElement e in ls)
						{
							ToothCutsModelBase r = new ToothCutsModelBase();
							r.ReadXml(e);
							this.upperToothCuts.Add(r);
						}
					}
				}
				ele = element.Element("LowerToothCuts");
				if (ele != null)
				{
					if (this.lowerToothCuts == null)
						this.lowerToothCuts = new List<ToothCutsModelBase>();
					if (ele.HasElements)
					{
						var ls = from e in ele.Elements("ToothCutsModelBase")
								 select e;
						foreach (XElement e in ls)
						{
							ToothCutsModelBase r = new ToothCutsModelBase();
							r.ReadXml(e);
							this.lowerToothCuts.Add(r);
						}
					}
				}
				// Removal amounts work differently from the lists above: a new list replaces the
				// old one, and only when the element has children. An empty or missing element
				// leaves the previous value, null included.
				ele = element.Element("UpperRemovalAmount");
				if (ele != null && ele.HasElements)
				{
					this.UpperRemovalAmount = new List<RemovalAmountModel>();
					var ls = from e in ele.Elements("RemovalAmountModel")
							 select e;
					foreach (XElement e in ls)
					{
						RemovalAmountModel r = new RemovalAmountModel();
						r.ReadXml(e);
						this.UpperRemovalAmount.Add(r);
					}
				}
				ele = element.Element("LowerRemovalAmount");
				if (ele != null && ele.HasElements)
				{
					this.LowerRemovalAmount = new List<RemovalAmountModel>();
					var ls = from e in ele.Elements("RemovalAmountModel")
							 select e;
					foreach (XElement e in ls)
					{
						RemovalAmountModel r = new RemovalAmountModel();
						r.ReadXml(e);
						this.LowerRemovalAmount.Add(r);
					}
				}
			}
		}

		/// <summary>
		/// The caller has already written the start tag. Every attribute is written before any
		/// child element, the order XmlWriter requires. Flags are written only when true, so a
		/// missing flag reads back as false.
		/// </summary>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			if (this.Id != null)
				writer.WriteAttributeString("Id", this.id);
			if (this.KeyFrameName != null)
				writer.WriteAttributeString("KeyFrameName", this.KeyFrameName);
			if (this.IsJump != false)
				writer.WriteAttributeString("IsJump", this.IsJump.ToString());
			if (this.IsFinal != false)
				writer.WriteAttributeString("IsFinal", this.IsFinal.ToString());
			if (this.IsKey != false)
				writer.WriteAttributeString("IsKey", this.IsKey.ToString());
			if (this.IsInitial != false)
				writer.WriteAttributeString("IsInitial", this.IsInitial.ToString());
			if (this.IsOver != false)
				writer.WriteAttributeString("IsOver", this.IsOver.ToString());
			// Null strings, planes and the jump matrix are skipped, so ReadXml leaves those
			// properties unset on the way back.
			if (this.UpperGingivaUV != null)
				writer.WriteAttributeString("UpperGingivaUV", this.UpperGingivaUV);
			if (this.LowerGingivaUV != null)
				writer.WriteAttributeString("LowerGingivaUV", this.LowerGingivaUV);
			if (this.UpperPlane != null)
				writer.WriteAttributeString("UpperPlane", PlaneExtensions.ToString(this.UpperPlane));
			if (this.LowerPlane != null)
				writer.WriteAttributeString("LowerPlane", PlaneExtensions.ToString(this.LowerPlane));
			if (this.JumpTransformation != null)
				writer.WriteAttributeString("JumpTransformation", ToothTreatInfo.ToString(this.jumpTransformation.MatrixAsVectorByRow));

			// StepOrderType and TypeName are always written. Every saved step therefore records a
			// class name, taken from the getter fallback if none was loaded.
			writer.WriteAttributeString("StepOrderType", ((int)this.StepOrderType).ToString());
			writer.WriteAttributeString("TypeName", this.TypeName.ToString());
			if (this.TreatInfos != null)
			{
				writer.WriteStartElement("TreatInfos");
				// Each item goes through XmlSerializer, which by default names the element after
				// its type. These are the names ReadXml looks for: ToothTreatInfo,
				// MaxIPRSiteValueInfo, double, ToothCutsModelBase and RemovalAmountModel.
				System.Xml.Serialization.XmlSerializer sl = new System.Xml.Serialization.XmlSerializer(typeof(ToothTreatInfo));
				for (int i = 0; i < this.TreatInfos.Count; i++)
				{
					sl.Serialize(writer, this.TreatInfos[i]);
				}
				writer.WriteEndElement();
			}
			if (this.MaxIPRSiteValueInfoSet != null)
			{
				writer.WriteStartElement("MaxIPRSiteValueInfoSet");
				System.Xml.Serialization.XmlSerializer sl = new System.Xml.Serialization.XmlSerializer(typeof(MaxIPRSiteValueInfo));
				for (int i = 0; i < this.MaxIPRSiteValueInfoSet.Count; i++)
				{
					sl.Serialize(writer, this.MaxIPRSiteValueInfoSet[i]);
				}
				writer.WriteEndElement();
			}
			if (this.UpperWidth != null)
			{
				writer.WriteStartElement("UpperWidth");
				System.Xml.Serialization.XmlSerializer sl = new System.Xml.Serialization.XmlSerializer(typeof(double));
				for (int i = 0; i < this.UpperWidth.Count; i++)
				{
					sl.Serialize(writer, this.UpperWidth[i]);
				}
				writer.WriteEndElement();
			}
			if (this.LowerWidth != null)
			{
				writer.WriteStartElement("LowerWidth");
				System.Xml.Serialization.XmlSerializer sl = new System.Xml.Serialization.XmlSerializer(typeof(double));
				for (int i = 0; i < this.LowerWidth.Count; i++)
				{
					sl.Serialize(writer, this.LowerWidth[i]);
				}
				writer.WriteEndElement();
			}
			if (this.UpperToothCuts != null)
			{
				writer.WriteStartElement("UpperToothCuts");
				System.Xml.Serialization.XmlSerializer sl = new System.Xml.Serialization.XmlSerializer(typeof(ToothCutsModelBase));
				for (int i = 0; i < this.UpperToothCuts.Count; i++)
				{
					sl.Serialize(writer, this.UpperToothCuts[i]);
				}
				writer.WriteEndElement();
			}
			if (this.LowerToothCuts != null)
			{
				writer.WriteStartElement("LowerToothCuts");
				System.Xml.Serialization.XmlSerializer sl = new System.Xml.Serialization.XmlSerializer(typeof(ToothCutsModelBase));
				for (int i = 0; i < this.LowerToothCuts.Count; i++)
				{
					sl.Serialize(writer, this.LowerToothCuts[i]);
				}
				writer.WriteEndElement();
			}

			if (this.UpperRemovalAmount != null)
			{
				writer.WriteStartElement("UpperRemovalAmount");
				System.Xml.Serialization.XmlSerializer sl = new System.Xml.Serialization.XmlSerializer(typeof(RemovalAmountModel));
				for (int i = 0; i < this.UpperRemovalAmount.Count; i++)
				{
					sl.Serialize(writer, this.UpperRemovalAmount[i]);
				}
				writer.WriteEndElement();
			}
			if (this.LowerRemovalAmount != null)
			{
				writer.WriteStartElement("LowerRemovalAmount");
				System.Xml.Serialization.XmlSerializer sl = new System.Xml.Serialization.XmlSerializer(typeof(RemovalAmountModel));
				for (int i = 0; i < this.LowerRemovalAmount.Count; i++)
				{
					sl.Serialize(writer, this.LowerRemovalAmount[i]);
				}
				writer.WriteEndElement();
			}
		}


		#endregion
		/// <summary>
		/// This setter raises no PropertyChanged. The same holds for the removal-amount and
		/// tooth-cut lists, Id and StepOrderType, so bound views do not see their changes.
		/// </summary>
		public devDept.Geometry.Transformation JumpTransformation
		{
			get
			{
				return this.jumpTransformation;
			}
			set
			{
				if (this.jumpTransformation != value)
				{
					this.jumpTransformation = value;
				}
			}
		}

		public List<RemovalAmountModel> UpperRemovalAmount
		{
			get
			{
				return this.upperRemovalAmount;
			}
			set
			{
				if (this.upperRemovalAmount != value)
				{
					this.upperRemovalAmount = value;
				}
			}
		}

		public List<RemovalAmountModel> LowerRemovalAmount
		{
			get
			{
				return this.lowerRemovalAmount;
			}
			set
			{
				if (this.lowerRemovalAmount != value)
				{
					this.lowerRemovalAmount = value;
				}
			}
		}

		/// <summary>
		/// The step's key in the gingiva files (per-step surfaces and part files).
		/// </summary>
		public string NumStr => Id;

		/// <summary>
		/// A step that counts in the plan's step count (not a jump step).
		/// </summary>
		public bool IsValidStep => !IsJump;

		/// <summary>
		/// IsValidStep is derived from this flag, but only IsJump is announced when the flag
		/// changes.
		/// </summary>
		public bool IsJump
		{
			get
			{
				return isJump;
			}
			set
			{
				if (this.isJump != value)
				{
					this.isJump = value;
					OnPropertyChanged("IsJump");
				}
			}
		}
		/// <summary>
		/// The setter has no change check and raises no notification. NumStr returns this same
		/// value.
		/// </summary>
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		/// <summary>
		/// 关键帧名称
		/// </summary>
		public string KeyFrameName
		{
			get
			{
				return this.keyFrameName;
			}
			set
			{
				if (keyFrameName != value)
				{
					keyFrameName = value;
					OnPropertyChanged("KeyFrameName");
				}
			}
		}

		/// <summary>
		/// 步骤类型 
		/// </summary>
		public OrderType StepOrderType
		{
			get
			{
				return this.stepOrderType;
			}
			set
			{
				stepOrderType = value;
			}
		}


		/// <summary>
		/// Replacing the collection does not reapply IsKey or IsInitial to the new items. Only the
		/// flag setters push those values down.
		/// </summary>
		public ObservableCollection<ToothTreatInfo> TreatInfos
		{
			get
			{
				return treatInfos;
			}
			set
			{
				if (this.treatInfos != value)
				{
					treatInfos = value;
					OnPropertyChanged("TreatInfos");
				}
			}
		}
		/// <summary>
		/// 初始
		/// </summary>
		public bool IsInitial
		{
			get
			{
				return this.isInitial;
			}
			set
			{
				if (isInitial != value)
				{
					isInitial = value;
					OnPropertyChanged("IsInitial");
					// The flag is copied onto each tooth info present at that moment. Infos added
					// later keep their own value.
					if (TreatInfos != null)
					{
						foreach (var info in TreatInfos)
						{
							info.IsInitial = value;
						}
					}
				}
			}
		}

		/// <summary>
		/// 关键帧
		/// </summary>
		public bool IsKey
		{
			get
			{
				return isKey;
			}
			set
			{
				if (isKey != value)
				{
					isKey = value;
					OnPropertyChanged("IsKey");
					if (TreatInfos != null)
					{
						foreach (var info in TreatInfos)
						{
							info.IsKey = value;
						}
					}
				}
			}
		}
		/// <summary>
		/// 终
		/// </summary>
		public bool IsFinal
		{
			get
			{
				return isFinal;
			}
			set
			{
				if (isFinal != value)
				{
					isFinal = value;
					OnPropertyChanged("IsFinal");
					// Setting true also sets IsKey, which then copies true onto each tooth info.
					// Setting false leaves IsKey as it is.
					if (isFinal)
					{
						IsKey = true;
					}
				}
			}
		}
		public bool IsOver
		{
			get
			{
				return isOver;
			}
			set
			{
				if (isOver != value)
				{
					isOver = value;
					OnPropertyChanged("IsOver");
				}
			}
		}

		public ObservableCollection<IPR> AddedIPRs
		{
			get
			{
				// This getter never returns null: it creates an empty collection on first access.
				// RemovedIPRIds has no such getter and can return null.
				if (addedIPRs == null)
				{
					addedIPRs = new ObservableCollection<IPR>();
				}
				return addedIPRs;
			}
			set
			{
				if (this.addedIPRs != value)
				{
					addedIPRs = value;
					OnPropertyChanged("AddedIPRs");
				}
			}
		}

		public ObservableCollection<string> RemovedIPRIds
		{
			get
			{
				return removedIPRIds;
			}
			set
			{
				if (this.removedIPRIds != value)
				{
					removedIPRIds = value;
					OnPropertyChanged("RemovedIPRIds");
				}
			}
		}

		public List<MaxIPRSiteValueInfo> MaxIPRSiteValueInfoSet
		{
			get
			{
				return this.maxIPRSiteValueInfoSet;
			}
			set
			{
				if (this.maxIPRSiteValueInfoSet != value)
				{
					maxIPRSiteValueInfoSet = value;
					OnPropertyChanged("MaxIPRSiteValueInfoSet");
				}
			}
		}

		public string TypeName
		{
			get
			{
				// Example: a step loaded without a TypeName attribute whose runtime class is
				// DentalTreatmentStep reports, and later writes, "DentalTreatmentStep".
				if (string.IsNullOrEmpty(typeName))
					typeName = this.GetType().Name;
				return typeName;
			}
		}

		public bool IsGingivaCompleted
		{
			get
			{
				return this.isGingivaCompleted;
			}
			set
			{
				if (isGingivaCompleted != value)
				{
					isGingivaCompleted = value;
					// The completion event fires before PropertyChanged, on any change of value,
					// false as well as true.
					OnGingivaGenetateComplated();
					OnPropertyChanged("IsGingivaCompleted");
				}
			}
		}

		public List<double> UpperWidth
		{
			get
			{
				return this.upperWidth;
			}
			set
			{
				if (this.upperWidth != value)
				{
					upperWidth = value;
					OnPropertyChanged("UpperWidth");
				}
			}
		}

		public List<double> LowerWidth
		{
			get
			{
				return this.lowerWidth;
			}
			set
			{
				if (this.lowerWidth != value)
				{
					lowerWidth = value;
					OnPropertyChanged("LowerWidth");
				}
			}
		}

		public string UpperGingivaUV
		{
			get
			{
				return this.upperGingivaUV;
			}
			set
			{
				if (upperGingivaUV != value)
				{
					upperGingivaUV = value;
					OnPropertyChanged("UpperGingivaUV");
				}
			}
		}

		public string LowerGingivaUV
		{
			get
			{
				return this.lowerGingivaUV;
			}
			set
			{
				if (lowerGingivaUV != value)
				{
					lowerGingivaUV = value;
					OnPropertyChanged("LowerGingivaUV");
				}
			}
		}

		public  devDept.Geometry.Plane UpperPlane
		{
			get
			{
				return this.upperPlane;
			}
			set
			{
				if (upperPlane != value)
				{
					upperPlane = value;
					OnPropertyChanged("UpperPlane");
				}
			}
		}

		public devDept.Geometry.Plane LowerPlane
		{
			get
			{
				return this.lowerPlane;
			}
			set
			{
				if (lowerPlane != value)
				{
					lowerPlane = value;
					OnPropertyChanged("LowerPlane");
				}
			}
		}

		public List<ToothCutsModelBase> UpperToothCuts
		{
			get
			{
				return this.upperToothCuts;
			}
			set
			{
				if (this.upperToothCuts != value)
				{
					upperToothCuts = value;
				}
			}
		}

		public List<ToothCutsModelBase> LowerToothCuts
		{
			get
			{
				return this.lowerToothCuts;
			}
			set
			{
				if (this.lowerToothCuts != value)
				{
					lowerToothCuts = value;
				}
			}
		}
		#region 方法

		/// <summary>
		/// 牙龈生成完成事件
		/// </summary>
		public delegate void GingivaGenerateComplatedHandler(Object obj, EventArgs args);
		/// <summary>
		/// 牙龈生成完成事件
		/// </summary>
		public event GingivaGenerateComplatedHandler GingivaGenerateCompleted;

		/// <summary>
		/// 触发牙龈生成完成事件
		/// </summary>
		private void OnGingivaGenetateComplated()
		{
			if (GingivaGenerateCompleted != null)
			{
				// Handlers receive this step as sender and an empty EventArgs.
				GingivaGenerateCompleted(this, new EventArgs());
			}
		}

		#region IJavabase关键帧转换数据 相关
		public Dictionary<string, devDept.Geometry.Transformation> GetTransInfoDictionaryWithDent(Dent denture)
		{
			// Keys the result by each tooth's own Id, and null teeth get no entry. A stored
			// RealTransformation is used as is; otherwise the translation is multiplied by the
			// rotation about the tooth position. Unlike GetTransformationDictionary, this method
			// applies no scale and writes nothing back into RealTrans.
			Dictionary<string, devDept.Geometry.Transformation> dic = new Dictionary<string, devDept.Geometry.Transformation>();
			if (denture.UpperMandible != null)
			{
				for (int i = 0; i < denture.UpperMandible.Teeth.Count; i++)
				{
					ToothBase tooth = denture.UpperMandible.Teeth[i];
					if (tooth != null)
					{
						string id = tooth.Id;
						// Example: upper tooth 0 with no RealTransformation, a Translation of
						// (1,0,0) and a Rotation at the origin gets Translation(1,0,0). With both
						// at the origin it stays Identity.
						if (treatInfos[i].RealTransformation == null)
						{
							dic[id] = new devDept.Geometry.Identity();
							if (treatInfos[i].Translation != null && treatInfos[i].Translation != devDept.Geometry.Point3D.Origin)
							{
								dic[id] = new devDept.Geometry.Translation(treatInfos[i].Translation);
							}
							if (treatInfos[i].Rotation != null && treatInfos[i].Rotation != devDept.Geometry.Point3D.Origin)
							{
								dic[id] = dic[id] * TransformAlgorithms.GetRotation(treatInfos[i].Rotation, tooth.Position, devDept.Geometry.Vector3D.AxisX, devDept.Geometry.Vector3D.AxisY, devDept.Geometry.Vector3D.AxisZ);
							}
						}
						else
						{
							dic[id] = treatInfos[i].RealTransformation;
						}
					}
				}
			}
			if (denture.LowerMandible != null)
			{
				for (int i = 0; i < denture.LowerMandible.Teeth.Count; i++)
				{
					ToothBase tooth = denture.LowerMandible.Teeth[i];
					if (tooth != null)
					{
						string id = tooth.Id;
						// Lower tooth i reads its info at index i plus Dent.LowerCount.
						if (treatInfos[i + Dent.LowerCount].RealTransformation == null)
						{
							dic[id] = new devDept.Geometry.Identity();
							if (treatInfos[i + Dent.LowerCount].Translation != null && treatInfos[i + Dent.LowerCount].Translation != devDept.Geometry.Point3D.Origin)
							{
								dic[id] = new devDept.Geometry.Translation(treatInfos[i + Dent.LowerCount].Translation);
							}
							if (treatInfos[i + Dent.LowerCount].Rotation != null && treatInfos[i + Dent.LowerCount].Rotation != devDept.Geometry.Point3D.Origin)
							{
								dic[id] = dic[id] * TransformAlgorithms.GetRotation(treatInfos[i + Dent.LowerCount].Rotation, tooth.Position, devDept.Geometry.Vector3D.AxisX, devDept.Geometry.Vector3D.AxisY, devDept.Geometry.Vector3D.AxisZ);
							}
						}
						else
						{
							dic[id] = treatInfos[i + Dent.LowerCount].RealTransformation;
						}
					}
				}
			}
			return dic;
		}

		/// <summary>
		/// 获取T_D的转换信息
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, devDept.Geometry.Transformation> GetTransformationDictionary(Dent denture)
		{
			// Keys are "Tooth_n", counted from 1. Upper tooth i gives Tooth_(i+1), and lower tooth
			// i gives Tooth_(i+1+Dent.UpperCount) while its info is read at i plus
			// Dent.LowerCount. Besides returning the map, the method updates the infos it reads,
			// as described below.
			Dictionary<string, devDept.Geometry.Transformation> dic = new Dictionary<string, devDept.Geometry.Transformation>();
			if (denture.UpperMandible != null)
			{
				for (int i = 0; i < denture.UpperMandible.Teeth.Count; i++)
				{
					ToothBase tooth = denture.UpperMandible.Teeth[i];
					if (tooth != null)
					{
						string id = string.Format("Tooth_{0}", (i + 1).ToString());
						if (treatInfos[i].RealTransformation != null)
						{
							// RealTransformation is replaced by RealTrans only when RealTrans
							// differs both from identity and from RealTransformation at five
							// decimals, so an identity RealTrans never overrides. This reads
							// RealTrans without a null test, so RealTrans must be set whenever
							// RealTransformation is.
							if (!JudgeTransformation(treatInfos[i].RealTrans.MatrixAsVectorByColumn, new devDept.Geometry.Identity().MatrixAsVectorByColumn) &&
								!JudgeTransformation(treatInfos[i].RealTransformation.MatrixAsVectorByColumn, treatInfos[i].RealTrans.MatrixAsVectorByColumn))
							{
								treatInfos[i].RealTransformation = treatInfos[i].RealTrans;
							}
							dic[id] = treatInfos[i].RealTransformation;
						}
						else
						{
							dic[id] = new devDept.Geometry.Identity();
							if (treatInfos[i].Translation != null && treatInfos[i].Translation != devDept.Geometry.Point3D.Origin)
							{
								dic[id] = new devDept.Geometry.Translation(treatInfos[i].Translation);
							}
							if (treatInfos[i].Rotation != null && treatInfos[i].Rotation != devDept.Geometry.Point3D.Origin)
							{
								var rotation = TransformAlgorithms.GetRotation(treatInfos[i].Rotation, tooth.Position, devDept.Geometry.Vector3D.AxisX, devDept.Geometry.Vector3D.AxisY, devDept.Geometry.Vector3D.AxisZ);
								dic[id] = dic[id] * rotation;
							}
							//缩放变换
							if (treatInfos[i].ScaleTrans != null)
							{
								// Scale is called on the stored entry itself, about the tooth
								// position. Its effect is therefore part of the object that is
								// both returned and cached below.
								dic[id].Scale(tooth.Position, treatInfos[i].ScaleTrans.X, treatInfos[i].ScaleTrans.Y, treatInfos[i].ScaleTrans.Z);
							}
							// Caching the built matrix in RealTrans lets later calls compare
							// RealTransformation against it, which the check above and the
							// index-keyed overload both rely on.
							treatInfos[i].RealTrans = dic[id];
						}
					}
				}
			}
			if (denture.LowerMandible != null)
			{
				for (int i = 0; i < denture.LowerMandible.Teeth.Count; i++)
				{
					ToothBase tooth = denture.LowerMandible.Teeth[i];
					if (tooth != null)
					{
						string id = string.Format("Tooth_{0}", (i + 1 + Dent.UpperCount).ToString());
						// Lower teeth use a stored RealTransformation as is, without the RealTrans
						// comparison that upper teeth get.
						if (treatInfos[i + Dent.LowerCount].RealTransformation != null)
						{
							dic[id] = treatInfos[i + Dent.LowerCount].RealTransformation;
						}
						else
						{
							dic[id] = new devDept.Geometry.Identity();
							if (treatInfos[i + Dent.LowerCount].Translation != null && treatInfos[i + Dent.LowerCount].Translation != devDept.Geometry.Point3D.Origin)
							{
								dic[id] = new devDept.Geometry.Translation(treatInfos[i + Dent.LowerCount].Translation);
							}
							if (treatInfos[i + Dent.LowerCount].Rotation != null && treatInfos[i + Dent.LowerCount].Rotation != devDept.Geometry.Point3D.Origin)
							{
								dic[id] = dic[id] * TransformAlgorithms.GetRotation(treatInfos[i + Dent.LowerCount].Rotation, tooth.Position, devDept.Geometry.Vector3D.AxisX, devDept.Geometry.Vector3D.AxisY, devDept.Geometry.Vector3D.AxisZ);
							}
							//缩放变换
							if (treatInfos[i + Dent.LowerCount].ScaleTrans != null)
							{
								dic[id].Scale(tooth.Position, treatInfos[i + Dent.LowerCount].ScaleTrans.X, treatInfos[i + Dent.LowerCount].ScaleTrans.Y, treatInfos[i + Dent.LowerCount].ScaleTrans.Z);
							}
							treatInfos[i + Dent.LowerCount].RealTrans = dic[id];
						}
					}
				}
			}
			return dic;
		}

		public Dictionary<int, devDept.Geometry.Transformation> GetTransformationDictionary(List<ToothBase> tooths, bool isUpper)
		{
			// Keys are indices into TreatInfos: i for upper teeth, and i plus Dent.UpperCount for
			// lower teeth. For example, lower tooth 2 becomes key 2 plus Dent.UpperCount. Null
			// teeth get no entry.
			Dictionary<int, devDept.Geometry.Transformation> dic = new Dictionary<int, devDept.Geometry.Transformation>();

			for (int i = 0; i < tooths.Count; i++)
			{
				int toothIndex = i;
				if (!isUpper)
				{
					toothIndex += Dent.UpperCount;
				}
				if (tooths[i] != null)
				{
					if (treatInfos[toothIndex].RealTransformation != null)
					{
						// If anything in this block throws, such as a null RealTrans, the tooth
						// gets no entry, an attached debugger breaks, and the loop moves on.
						try
						{
							// This overload has no identity guard, so an identity RealTrans that
							// differs from RealTransformation at five decimals does replace it.
							if (!JudgeTransformation(treatInfos[toothIndex].RealTransformation.MatrixAsVectorByColumn, treatInfos[toothIndex].RealTrans.MatrixAsVectorByColumn))
							{
								treatInfos[toothIndex].RealTransformation = treatInfos[toothIndex].RealTrans;
							}
							dic.Add(toothIndex, treatInfos[toothIndex].RealTransformation);
						}
						catch (Exception)
						{
							if (Debugger.IsAttached) Debugger.Break();
						}
					}
					else
					{
						devDept.Geometry.Transformation transTemp = null;
						transTemp = new devDept.Geometry.Identity();
						if (TreatInfos[toothIndex].Translation != null && TreatInfos[toothIndex].Translation != devDept.Geometry.Point3D.Origin)
						{
							transTemp = new devDept.Geometry.Translation(this.TreatInfos[toothIndex].Translation);
						}
						if (TreatInfos[toothIndex].Rotation != null && TreatInfos[toothIndex].Rotation != devDept.Geometry.Point3D.Origin)
						{
							transTemp = transTemp * TransformAlgorithms.GetRotation(TreatInfos[toothIndex].Rotation, tooths[i].Position, devDept.Geometry.Vector3D.AxisX, devDept.Geometry.Vector3D.AxisY, devDept.Geometry.Vector3D.AxisZ);
						}
						//缩放变换
						if (treatInfos[toothIndex].ScaleTrans != null)
						{
							// Scale is called on transTemp in place, about this tooth's position,
							// before transTemp is stored and cached.
							transTemp.Scale(tooths[i].Position, treatInfos[toothIndex].ScaleTrans.X, treatInfos[toothIndex].ScaleTrans.Y, treatInfos[toothIndex].ScaleTrans.Z);
						}
						// Add is used instead of the indexer; each index occurs once per call
						// because i is unique.
						dic.Add(toothIndex, transTemp);
						treatInfos[toothIndex].RealTrans = dic[toothIndex];
					}
				}
			}
			return dic;
		}

		/// <summary>
		/// 获取桥体牙的比例插值
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, double> GetPonticScaleValueDictinary()
		{
			// Maps a position in TreatInfos to that info's ScaleValue, only for positive values.
			// For example, scale values 0, 0.8 and 0 give a single entry with key 1 and value 0.8.
			// Each position comes from IndexOf, which finds the first occurrence of that instance.
			Dictionary<int, double> resultDic = new Dictionary<int, double>();
			TreatInfos.ForEach(item =>
			{
				if (item.ScaleValue > 0)
				{
					var index = TreatInfos.IndexOf(item);
					resultDic.Add(index, item.ScaleValue);
				}
			});
			return resultDic;
		}

		/// <summary>
		/// 获取桥体牙的是否整体变形
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, bool> GetPonticClosedDictinary()
		{
			// Keys are the TreatInfos positions of infos flagged IsPonticClosed, so every value is
			// true. Unflagged teeth are absent rather than mapped to false.
			Dictionary<int, bool> resultDic = new Dictionary<int, bool>();
			TreatInfos.ForEach(item =>
			{
				if (item.IsPonticClosed)
				{
					var index = TreatInfos.IndexOf(item);
					resultDic.Add(index, item.IsPonticClosed);
				}
			});
			return resultDic;
		}
		#endregion

		public void OnDentalTreatmentStepSubmitted(DentalPlan plan)
		{
			// The order type is set first. The transformation call runs only for its side effect
			// of refreshing each info's RealTrans and RealTransformation, and its result is
			// discarded.
			this.StepOrderType = this.GetOrderTypeWithStep(plan);
			this.GetTransformationDictionary(plan.Denture);
		}

		/// <summary>
		/// 获取当前计划中最后一步的数据
		/// </summary>
		/// <returns></returns>
		public abstract OrderType GetOrderTypeWithStep(DentalPlan plan);

		/// <summary>
		/// isOverride 重写
		/// </summary>
		/// <param name="defaultKeyFramename"></param>
		/// <param name="isOverride"></param>
		public void SetDefaultKeyFrameNameForKeyStep(string defaultKeyFramename, bool isOverride)
		{
			// Only key steps are changed. The name is set when it is null or empty, or when
			// isOverride is true. The single bar evaluates both sides but gives the same result as
			// a logical or.
			if (this.IsKey && (string.IsNullOrEmpty(KeyFrameName) | isOverride))
			{
				this.KeyFrameName = defaultKeyFramename;
			}
		}

		#endregion
		private bool JudgeTransformation(double[] trans1, double[] trans2)
		{
			// Arrays of different lengths are never treated as equal.
			if (trans1.Length != trans2.Length)
			{
				return false;
			}
			for (int i = 0; i < trans1.Length; i++)
			{
				// Each element is formatted to five decimals before comparing, so differences lost
				// in that rounding count as equal: 0.123456 and 0.123464 both become 0.12346.
				if (!trans1[i].ToString("f5").Equals(trans2[i].ToString("f5")))
				{
					return false;
				}
			}
			return true;
		}
	}
	#endregion
}
