/*
 * Holds the interproximal reduction or spacing value between two teeth, with an id, site number
 * and display index, and reads and writes these as XML attributes. The sign of Value decides the
 * kind: negative is reduction, positive is spacing, zero is neither. Changing Value first raises
 * IPRValueChanged with the new and old numbers, then PropertyChanged for Value and both derived
 * flags. XML errors are swallowed; they break into an attached debugger instead of throwing.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using cymeTo.Core;
using System.ComponentModel;
using cymeTo.Core.Helpers;
using cymeTo.Core.Extensions;


namespace cyleLio.Core.Model
{
	/// <summary>
	/// Represent the IPR(interproximal reduction) of Two dental.
	/// </summary>
	[Serializable]
	public class IPR : ModelBase, IIdObject, INotifyPropertyChanged, IXmlSerializable, ICloneable
	{
		string id;
		string targetSiteNumber;

		string tooth1Num;
		string tooth2Num;

		double value;

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public virtual void ReadXml(XmlReader reader)
		{
			try
			{
				// Reading happens only when the reader is on an element whose local name matches
				// the root name for IPR; otherwise every property keeps its value.
				if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(IPR)))
				{
					var targetAttr = reader["Id"];
					if (targetAttr != null)
						Id = targetAttr;

					targetAttr = reader["TargetSiteNumber"];
					if (targetAttr != null)
						TargetSiteNumber = targetAttr;

					targetAttr = reader["Tooth1Num"];
					if (targetAttr != null)
						Tooth1Num = targetAttr;

					targetAttr = reader["Tooth2Num"];
					if (targetAttr != null)
						Tooth2Num = targetAttr;

					targetAttr = reader["Value"];
					// WriteXml writes Value in the invariant culture; a value written before with the
					// current culture still reads on a machine of that culture.
					if (targetAttr != null)
						Value = targetAttr.ToDouble();
				}
			}
			catch (Exception)
			{
				if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
			}
		}

		public virtual void WriteXml(XmlWriter writer)
		{
			try
			{
				if (Id != null)
				{
					writer.WriteAttributeString("Id", Id);
				}
				// A missing TargetSiteNumber is left out of the output but breaks into an attached
				// debugger.
				if (TargetSiteNumber != null)
					writer.WriteAttributeString("TargetSiteNumber", TargetSiteNumber);
				else
					if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

				if (Tooth1Num != null)
					writer.WriteAttributeString("Tooth1Num", Tooth1Num);
				if (Tooth2Num != null)
					writer.WriteAttributeString("Tooth2Num", Tooth2Num);

				// Value is always written, even when zero, in the invariant culture, so a decimal
				// point is used on any machine.
				writer.WriteAttributeString("Value", Value.ToString(CultureInfo.InvariantCulture));
			}
			catch (Exception)
			{
				if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
			}
		}

		public event IPRValueChangedEventHander IPRValueChanged;

		/// <summary>
		/// 当IPR 的value 发生变化的时候，
		/// </summary>
		/// <param name="newValue"></param>
		/// <param name="oldValue"></param>
		protected void OnIPRValueChanged(double newValue, double oldValue)
		{
			if (this.IPRValueChanged != null)
			{
				this.IPRValueChanged.Invoke(this, new IPRValueChangedEventArgs(newValue, oldValue));
			}
		}

		public string Id
		{
			get { return id; }
			protected internal set { id = value; }
		}

		public string TargetSiteNumber
		{
			get { return targetSiteNumber; }
			set
			{
				if (targetSiteNumber != value)
				{
					targetSiteNumber = value;
					OnPropertyChanged("TargetSiteNumber");
				}
			}
		}

		public string Tooth1Num
		{
			get { return tooth1Num; }
			internal set
			{
				tooth1Num = value;
			}
		}

		public string Tooth2Num
		{
			get { return tooth2Num; }
			internal set
			{
				tooth2Num = value;
			}
		}
		public double Value
		{
			get { return value; }
			set
			{
				if (this.value != value)
				{
					// The event fires before the field is updated, so a handler reading Value
					// during the call still sees the old number; the arguments carry both.
					OnIPRValueChanged(value, this.value);
					this.value = value;
					OnPropertyChanged("Value");
					// IsIPR and IsSpacing derive from Value, so they are announced too; going from
					// 0.1 to -0.2, for example, flips both flags.
					OnPropertyChanged("IsIPR");
					OnPropertyChanged("IsSpacing");
				}
			}
		}



		private int iprIndex = -1;
		/// <summary>
		/// 该值主要用于显示index 主要是固定的，但是原来算法中
		/// 需要的IPR 的编号都是在不断变化的，所以引入了iprIndex
		/// </summary>
		public int IprIndex
		{
			get { return iprIndex; }
			set
			{
				if (iprIndex != value)
				{
					iprIndex = value;
					OnPropertyChanged("IprIndex");
				}
			}
		}

		public bool IsIPR
		{
			get { return Value < 0; }
		}
		public bool IsSpacing
		{
			get { return Value > 0; }
		}

		/// <summary>
		/// Leaves Id null; only the tooth-number constructors generate a GUID id.
		/// </summary>
		public IPR()
		{ }

		public IPR(string toothNum1, string toothNum2, double value = 0)
		{
			Id = Guid.NewGuid().ToString();
			Tooth1Num = toothNum1;
			Tooth2Num = toothNum2;
			Value = value;
		}

		/// <summary>
		/// Chains with value 0 so no event fires there, then subscribes the handler before setting
		/// Value; the handler therefore runs once for a non-zero value (old 0, new value) and not
		/// at all for 0.
		/// </summary>
		public IPR(string toothNum1, string toothNum2, IPRValueChangedEventHander handler, double value = 0)
			: this(toothNum1, toothNum2)
		{
			IPRValueChanged += handler;
			Value = value;
		}

		public object Clone()
		{
			// The clone gets a fresh Id and copies only the tooth numbers and Value;
			// TargetSiteNumber, IprIndex and event subscribers are not carried over.
			return new IPR(Tooth1Num, Tooth2Num)
			{                
				Value = Value
			};
		}
	}

	/// <summary>
	/// Event data with an IPR value after and before a change.
	/// </summary>
	public class IPRValueChangedEventArgs : EventArgs
	{
		private double newValue;
		private double oldValue;

		public double NewValue
		{
			get { return this.newValue; }
			set { this.newValue = value; }
		}
		public double OldValue
		{
			get { return this.oldValue; }
			set { this.oldValue = value; }
		}

		public IPRValueChangedEventArgs(double newValue, double oldValue)
		{
			this.NewValue = newValue;
			this.OldValue = oldValue;
		}


	}

}
