/*
 * Holds the treatment state of one tooth: its identity, its flags, the actual movement vectors and
 * transforms, and paired actual and designed movement values. Change notifications go through
 * OnPropertyChanged for the identity, flags, vectors, transforms and Width, but not for the
 * movement or scale values. The state round-trips as the attributes of a single XML element.
 * WriteXml emits only non-default values as invariant-culture text, and both ReadXml overloads
 * assign only the attributes present, so absent ones keep whatever the object already holds.
 * Setters interact: assigning RealTrans also replaces RealTransformation, and turning IsMissing on
 * runs Clear. Because of this, the order in which the readers and Clone assign properties changes
 * the result.
 */
using cymeTo.Core;
using cymeTo.Core.Extensions;
using cymeTo.Core.Helpers;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using devDept.Geometry;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// Marked [Serializable] for runtime serialization; XML goes through the IXmlSerializable
    /// members below instead.
    /// </summary>
    [Serializable]
    public class ToothTreatInfo : ModelBase, ICloneable, IXmlSerializable
    {
        /// <summary>
        /// 解析一个向量
        /// </summary>
        /// <param name="strVector"></param>
        /// <returns></returns>
        private static Vector3D ParseVector(string strVector)
        {
            // A null or empty string is rejected before any splitting is attempted.
            if (string.IsNullOrEmpty(strVector))
                throw new ArgumentException("strVector");
            // Text such as "1, 2.5, -3" splits into three parts, whose spaces are trimmed below,
            // giving the vector (1, 2.5, -3).
            string[] strs = strVector.Split(',');
            // Any other part count, such as "1, 2", throws ArgumentException; a part that is not a
            // number makes double.Parse throw FormatException.
            if (strs.Length != 3)
                throw new ArgumentException("strVector");
            // Read in the invariant culture, as ToString(Vector3D) writes the values.
            return new Vector3D(double.Parse(strs[0].Trim(), CultureInfo.InvariantCulture), double.Parse(strs[1].Trim(), CultureInfo.InvariantCulture), double.Parse(strs[2].Trim(), CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// 将向量输出为字符串
        /// </summary>
        /// <param name="vect"></param>
        /// <returns></returns>
        private static string ToString(Vector3D vect)
        {
            // The ", " separator is what ParseVector splits and trims. The invariant culture keeps
            // a decimal comma out of the values.
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", vect.X, vect.Y, vect.Z);
        }
        /// <summary>
        /// 解析一个实坐标变换
        /// </summary>
        /// <param name="transStr"></param>
        /// <returns></returns>
        public static Transformation ParseTransformation(string transStr)
        {
            // This splits on bare commas and drops empty entries, so "1,,0" yields two values;
            // null input throws NullReferenceException at Split. However many values are parsed
            // are handed to the Transformation constructor as they are.
            string[] sPair = transStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            double[] m = new double[sPair.Length];
            for (int i = 0; i < sPair.Length; i++)
            {
                // The invariant culture reads "0.5" as one half whatever the machine locale is,
                // matching how ToString(double[]) writes each entry.
                m[i] = Convert.ToDouble(sPair[i], CultureInfo.InvariantCulture);
            }
            return new Transformation(m, true);
        }
        /// <summary>
        /// 实坐标变换字符串
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string ToString(double[] array)
        {
            // Entries are joined with a bare comma and no trailing separator, so {1, 0, 0.5}
            // becomes "1,0,0.5" and an empty array becomes an empty string. ParseTransformation
            // reads this format back.
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < array.Length; i++)
            {
                builder.Append(array[i].ToString(CultureInfo.InvariantCulture));
                if (i != array.Length - 1)
                    builder.Append(",");
            }
            return builder.ToString();
        }


        #region IXmlSerializable 成员

        /// <summary>
        /// Returns null, which is what IXmlSerializable expects when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Applies each attribute that is present to the matching property and leaves the others
        /// untouched, so reading into a used instance mixes old and new values. Flags use
        /// bool.Parse, which accepts the "True" and "False" that WriteXml writes. A malformed
        /// vector, transform or flag throws partway through, and the properties assigned before it
        /// keep their new values.
        /// </summary>
        public void ReadXml(XElement element)
        {
            // A null element is treated as nothing to read rather than as an error.
            if (element == null)
                return;
            // An element without attributes changes nothing.
            if (element.HasAttributes)
            {
                XAttribute attribute = element.Attribute("ToothId");
                if (attribute != null)
                    this.ToothId = attribute.Value;
                attribute = element.Attribute("ToothNum");
                if (attribute != null)
                    this.ToothNum = attribute.Value;
                attribute = element.Attribute("Translation");
                // Translation and Rotation go through ParseVector, which throws on an empty value
                // or a wrong part count rather than keeping the old vector.
                if (attribute != null)
                    this.Translation = ToothTreatInfo.ParseVector(attribute.Value);
                attribute = element.Attribute("Rotation");
                if (attribute != null)
                    this.Rotation = ToothTreatInfo.ParseVector(attribute.Value);
                attribute = element.Attribute("IsInitial");
                if (attribute != null)
                    this.IsInitial = bool.Parse(attribute.Value);
                // IsMissing is applied after Translation and Rotation. When it turns the flag on,
                // its setter runs Clear, which resets those two vectors and the key and
                // intermediate flags and zeros the movement values. The attributes read below,
                // from IsKey onward, are then applied over the cleared state.
                attribute = element.Attribute("IsMissing");
                if (attribute != null)
                    this.IsMissing = bool.Parse(attribute.Value);
                attribute = element.Attribute("IsExelcymosis");
                if (attribute != null)
                    this.IsExelcymosis = bool.Parse(attribute.Value);
                attribute = element.Attribute("IsKey");
                if (attribute != null)
                    this.IsKey = bool.Parse(attribute.Value);
                attribute = element.Attribute("IsIntermediate");
                if (attribute != null)
                    this.IsIntermediate = bool.Parse(attribute.Value);
                attribute = element.Attribute("Width");
                if (attribute != null)
                    this.Width = attribute.Value.ToDouble();
                attribute = element.Attribute("IsOver");
                if (attribute != null)
                    this.IsOver = bool.Parse(attribute.Value);
                // RealTrans is read before RealTransformation because the RealTrans setter also
                // overwrites the RealTransformation field. With both attributes present, the later
                // read restores RealTransformation's own value; with only RealTrans present, both
                // properties end up holding the same object.
                attribute = element.Attribute("RealTrans");
                if (attribute != null)
                    this.RealTrans = ToothTreatInfo.ParseTransformation(attribute.Value);
                attribute = element.Attribute("RealTransformation");
                if (attribute != null)
                    this.RealTransformation = ToothTreatInfo.ParseTransformation(attribute.Value);
                attribute = element.Attribute("TranslationMesialDelta");
                if (attribute != null)
                    this.TranslationMesialDelta = attribute.Value.ToDouble();
                attribute = element.Attribute("TranslationExtrusionDelta");
                if (attribute != null)
                    this.TranslationExtrusionDelta = attribute.Value.ToDouble();
                attribute = element.Attribute("TranslationBuccalDelta");
                if (attribute != null)
                    this.TranslationBuccalDelta = attribute.Value.ToDouble();
                attribute = element.Attribute("RotationTraverseAngle");
                if (attribute != null)
                    this.RotationTraverseAngle = attribute.Value.ToDouble();
                attribute = element.Attribute("RotationCrownAxisAngle");
                if (attribute != null)
                    this.RotationCrownAxisAngle = attribute.Value.ToDouble();
                attribute = element.Attribute("OverturnCrownTipAngle");
                if (attribute != null)
                    this.OverturnCrownTipAngle = attribute.Value.ToDouble();
                attribute = element.Attribute("OverturnRootTorqueAngle");
                if (attribute != null)
                    this.OverturnRootTorqueAngle = attribute.Value.ToDouble();
                attribute = element.Attribute("TranslationMesialDeltaDesigned");
                if (attribute != null)
                    this.TranslationMesialDeltaDesigned = attribute.Value.ToDouble();
                attribute = element.Attribute("TranslationExtrusionDeltaDesigned");
                if (attribute != null)
                    this.TranslationExtrusionDeltaDesigned = attribute.Value.ToDouble();
                attribute = element.Attribute("TranslationBuccalDeltaDesigned");
                if (attribute != null)
                    this.TranslationBuccalDeltaDesigned = attribute.Value.ToDouble();
                // The attribute and the property keep the RotationTraverseAnleDesigned spelling,
                // and WriteXml uses it too, so renaming one side alone breaks round-tripping.
                attribute = element.Attribute("RotationTraverseAnleDesigned");
                if (attribute != null)
                    this.RotationTraverseAnleDesigned = attribute.Value.ToDouble();
                attribute = element.Attribute("RotationCrownAxisAngleDesigned");
                if (attribute != null)
                    this.RotationCrownAxisAngleDesigned = attribute.Value.ToDouble();
                attribute = element.Attribute("OverturnCrownTipAngleDesigned");
                if (attribute != null)
                    this.OverturnCrownTipAngleDesigned = attribute.Value.ToDouble();
                attribute = element.Attribute("OverturnRootTorqueAngleDesigned");
                if (attribute != null)
                    this.OverturnRootTorqueAngleDesigned = attribute.Value.ToDouble();
                attribute = element.Attribute("ScaleValue");
                if (attribute != null)
                    this.ScaleValue = attribute.Value.ToDouble();
                attribute = element.Attribute("ScaleCount");
                if (attribute != null)
                    this.ScaleCount = attribute.Value.ToInt16();
                attribute = element.Attribute("IsPonticClosed");
                if (attribute != null)
                    this.IsPonticClosed = attribute.Value.ToBoolean();
                attribute = element.Attribute("ScaleTrans");
                // ScaleTrans has no default vector, so it stays null unless this attribute is
                // present.
                if (attribute != null)
                    this.ScaleTrans = ToothTreatInfo.ParseVector(attribute.Value.ToString());
            }
        }

        /// <summary>
        /// Uses the same attribute mapping and order as the XElement overload, with the same
        /// IsMissing and RealTrans ordering effects, but reads from the reader's current element.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // MoveToContent skips whitespace, comments and declarations. Attributes are read only
            // when the element's local name equals the root name the helper gives for this type.
            // On any other node nothing is read and the reader is not advanced, which leaves that
            // node for the caller.
            if (reader.MoveToContent() == System.Xml.XmlNodeType.Element && reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(this.GetType()))
            {
                // The indexer returns null for a missing attribute, so each check keeps the
                // current value in that case.
                string attribute = reader["ToothId"];
                if (attribute != null)
                    this.ToothId = attribute;
                attribute = reader["ToothNum"];
                if (attribute != null)
                    this.ToothNum = attribute;
                attribute = reader["Translation"];
                if (attribute != null)
                    this.Translation = ToothTreatInfo.ParseVector(attribute);
                attribute = reader["Rotation"];
                if (attribute != null)
                    this.Rotation = ToothTreatInfo.ParseVector(attribute);
                attribute = reader["IsInitial"];
                if (attribute != null)
                    this.IsInitial = bool.Parse(attribute);
                attribute = reader["IsMissing"];
                if (attribute != null)
                    this.IsMissing = bool.Parse(attribute);
                attribute = reader["IsExelcymosis"];
                if (attribute != null)
                    this.IsExelcymosis = bool.Parse(attribute);
                attribute = reader["IsKey"];
                if (attribute != null)
                    this.IsKey = bool.Parse(attribute);
                attribute = reader["IsIntermediate"];
                if (attribute != null)
                    this.IsIntermediate = bool.Parse(attribute);
                attribute = reader["Width"];
                if (attribute != null)
                    this.Width = attribute.ToDouble();
                attribute = reader["IsOver"];
                if (attribute != null)
                    this.IsOver = bool.Parse(attribute);
                // Both transforms are parsed from the row-by-row number lists that WriteXml
                // produces through ToString(double[]).
                attribute = reader["RealTrans"];
                if (attribute != null)
                    this.RealTrans = ToothTreatInfo.ParseTransformation(attribute);
                attribute = reader["RealTransformation"];
                if (attribute != null)
                    this.RealTransformation = ToothTreatInfo.ParseTransformation(attribute);
                attribute = reader["TranslationMesialDelta"];
                if (attribute != null)
                    this.TranslationMesialDelta = attribute.ToDouble();
                attribute = reader["TranslationExtrusionDelta"];
                if (attribute != null)
                    this.TranslationExtrusionDelta = attribute.ToDouble();
                attribute = reader["TranslationBuccalDelta"];
                if (attribute != null)
                    this.TranslationBuccalDelta = attribute.ToDouble();
                attribute = reader["RotationTraverseAngle"];
                if (attribute != null)
                    this.RotationTraverseAngle = attribute.ToDouble();
                attribute = reader["RotationCrownAxisAngle"];
                if (attribute != null)
                    this.RotationCrownAxisAngle = attribute.ToDouble();
                attribute = reader["OverturnCrownTipAngle"];
                if (attribute != null)
                    this.OverturnCrownTipAngle = attribute.ToDouble();
                attribute = reader["OverturnRootTorqueAngle"];
                if (attribute != null)
                    this.OverturnRootTorqueAngle = attribute.ToDouble();
                attribute = reader["TranslationMesialDeltaDesigned"];
                if (attribute != null)
                    this.TranslationMesialDeltaDesigned = attribute.ToDouble();
                attribute = reader["TranslationExtrusionDeltaDesigned"];
                if (attribute != null)
                    this.TranslationExtrusionDeltaDesigned = attribute.ToDouble();
                attribute = reader["TranslationBuccalDeltaDesigned"];
                if (attribute != null)
                    this.TranslationBuccalDeltaDesigned = attribute.ToDouble();
                attribute = reader["RotationTraverseAnleDesigned"];
                if (attribute != null)
                    this.RotationTraverseAnleDesigned = attribute.ToDouble();
                attribute = reader["RotationCrownAxisAngleDesigned"];
                if (attribute != null)
                    this.RotationCrownAxisAngleDesigned = attribute.ToDouble();
                attribute = reader["OverturnCrownTipAngleDesigned"];
                if (attribute != null)
                    this.OverturnCrownTipAngleDesigned = attribute.ToDouble();
                attribute = reader["OverturnRootTorqueAngleDesigned"];
                if (attribute != null)
                    this.OverturnRootTorqueAngleDesigned = attribute.ToDouble();
                attribute = reader["ScaleValue"];
                if (attribute != null)
                    this.ScaleValue = attribute.ToDouble();
                attribute = reader["ScaleCount"];
                if (attribute != null)
                    this.ScaleCount = attribute.ToInt16();
                attribute = reader["IsPonticClosed"];
                if (attribute != null)
                    this.IsPonticClosed = attribute.ToBoolean();
                attribute = reader["ScaleTrans"];
                if (attribute != null)
                    this.ScaleTrans = ToothTreatInfo.ParseVector(attribute.ToString());
                // The element, empty or not, is consumed here so the caller's reader moves past it.
                reader.Skip();
            }
        }

        /// <summary>
        /// Writes attributes only, onto the element the caller has already opened, as
        /// IXmlSerializable requires; no child content is written. Values equal to their defaults
        /// are omitted, and the readers leave a property alone when its attribute is absent. A new
        /// instance read from this output therefore gets the default for each omitted value.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (this.ToothId != null)
                writer.WriteAttributeString("ToothId", this.ToothId);
            if (this.ToothNum != null)
                writer.WriteAttributeString("ToothNum", this.ToothNum);
            // Translation, Rotation, RealTrans and RealTransformation are always written. Their
            // getters create a value when the field is null, so these null checks never fail.
            if (this.Translation != null)
                writer.WriteAttributeString("Translation", ToString(this.Translation));
            if (this.Rotation != null)
                writer.WriteAttributeString("Rotation", ToString(this.Rotation));
            // Flags appear only when true, written as bool.ToString's "True".
            if (this.IsInitial)
                writer.WriteAttributeString("IsInitial", this.IsInitial.ToString());
            if (this.IsMissing)
                writer.WriteAttributeString("IsMissing", this.IsMissing.ToString());
            if (this.IsExelcymosis)
                writer.WriteAttributeString("IsExelcymosis", this.IsExelcymosis.ToString());
            if (this.IsKey)
                writer.WriteAttributeString("IsKey", this.IsKey.ToString());
            if (this.IsIntermediate)
                writer.WriteAttributeString("IsIntermediate", this.IsIntermediate.ToString());
            // Width is written only when positive, so a zero or negative width is not saved.
            if (this.Width > 0)
                writer.WriteAttributeString("Width", this.Width.ToString(CultureInfo.InvariantCulture));
            if (this.IsOver)
                writer.WriteAttributeString("IsOver", this.IsOver.ToString());
            // Each transform is written as its matrix flattened row by row and joined through
            // ToString(double[]).
            if (this.RealTrans != null)
                writer.WriteAttributeString("RealTrans", ToString(this.RealTrans.MatrixAsVectorByRow));
            if (this.RealTransformation != null)
                writer.WriteAttributeString("RealTransformation", ToString(this.RealTransformation.MatrixAsVectorByRow));
            // Movement values are compared with 0, so any nonzero value, negative ones included,
            // is written and 0 itself is omitted.
            if (this.TranslationMesialDelta != default(double))
                writer.WriteAttributeString("TranslationMesialDelta", this.TranslationMesialDelta.ToString(CultureInfo.InvariantCulture));
            if (this.TranslationExtrusionDelta != default(double))
                writer.WriteAttributeString("TranslationExtrusionDelta", this.TranslationExtrusionDelta.ToString(CultureInfo.InvariantCulture));
            if (this.TranslationBuccalDelta != default(double))
                writer.WriteAttributeString("TranslationBuccalDelta", this.TranslationBuccalDelta.ToString(CultureInfo.InvariantCulture));
            if (this.RotationTraverseAngle != default(double))
                writer.WriteAttributeString("RotationTraverseAngle", this.RotationTraverseAngle.ToString(CultureInfo.InvariantCulture));
            if (this.RotationCrownAxisAngle != default(double))
                writer.WriteAttributeString("RotationCrownAxisAngle", this.RotationCrownAxisAngle.ToString(CultureInfo.InvariantCulture));
            if (this.OverturnCrownTipAngle != default(double))
                writer.WriteAttributeString("OverturnCrownTipAngle", this.OverturnCrownTipAngle.ToString(CultureInfo.InvariantCulture));
            if (this.OverturnRootTorqueAngle != default(double))
                writer.WriteAttributeString("OverturnRootTorqueAngle", this.OverturnRootTorqueAngle.ToString(CultureInfo.InvariantCulture));
            if (this.TranslationMesialDeltaDesigned != default(double))
                writer.WriteAttributeString("TranslationMesialDeltaDesigned", this.TranslationMesialDeltaDesigned.ToString(CultureInfo.InvariantCulture));
            if (this.TranslationExtrusionDeltaDesigned != default(double))
                writer.WriteAttributeString("TranslationExtrusionDeltaDesigned", this.TranslationExtrusionDeltaDesigned.ToString(CultureInfo.InvariantCulture));
            if (this.TranslationBuccalDeltaDesigned != default(double))
                writer.WriteAttributeString("TranslationBuccalDeltaDesigned", this.TranslationBuccalDeltaDesigned.ToString(CultureInfo.InvariantCulture));
            if (this.RotationTraverseAnleDesigned != default(double))
                writer.WriteAttributeString("RotationTraverseAnleDesigned", this.RotationTraverseAnleDesigned.ToString(CultureInfo.InvariantCulture));
            if (this.RotationCrownAxisAngleDesigned != default(double))
                writer.WriteAttributeString("RotationCrownAxisAngleDesigned", this.RotationCrownAxisAngleDesigned.ToString(CultureInfo.InvariantCulture));
            if (this.OverturnCrownTipAngleDesigned != default(double))
                writer.WriteAttributeString("OverturnCrownTipAngleDesigned", this.OverturnCrownTipAngleDesigned.ToString(CultureInfo.InvariantCulture));
            if (this.OverturnRootTorqueAngleDesigned != default(double))
                writer.WriteAttributeString("OverturnRootTorqueAngleDesigned", this.OverturnRootTorqueAngleDesigned.ToString(CultureInfo.InvariantCulture));
            // ScaleValue and ScaleCount are saved only when above zero.
            if (this.ScaleValue > default(double))
                writer.WriteAttributeString("ScaleValue", this.ScaleValue.ToString(CultureInfo.InvariantCulture));
            if (this.ScaleCount > 0)
                writer.WriteAttributeString("ScaleCount", this.ScaleCount.ToString());
            if (this.IsPonticClosed)
                writer.WriteAttributeString("IsPonticClosed", this.IsPonticClosed.ToString());
            // ScaleTrans can be null, because it has no lazy default; in that case it is left out.
            if (this.ScaleTrans != null)
                writer.WriteAttributeString("ScaleTrans", ToString(this.ScaleTrans));
        }

        #endregion

        #region ICloneable 成员

        /// <summary>
        /// Builds a new instance copying identity, flags, vectors, transforms and the fourteen
        /// movement values. Width, IsOver, ScaleValue, ScaleCount, IsPonticClosed and ScaleTrans
        /// are not copied and stay at their defaults in the clone.
        /// </summary>
        public object Clone()
        {
            ToothTreatInfo info = new ToothTreatInfo();
            // Strings are immutable, so the clone can share these references.
            info.ToothId = this.ToothId;
            info.ToothNum = this.ToothNum;
            // These null checks always pass because the getters never return null. Each value goes
            // through its own Clone method and is cast back.
            if (this.Translation != null)
                info.Translation = this.Translation.Clone() as Vector3D;
            if (this.Rotation != null)
                info.Rotation = this.Rotation.Clone() as Vector3D;
            // RealTrans is assigned first because its setter also sets the clone's
            // RealTransformation field. The next assignment then gives RealTransformation its own
            // value.
            if (this.RealTrans != null)
                info.RealTrans = this.RealTrans.Clone() as Transformation;
            if (this.RealTransformation != null)
                info.RealTransformation = this.RealTransformation.Clone() as Transformation;
            info.IsInitial = this.IsInitial;
            // IsMissing is set before IsKey, IsIntermediate and the movement values. If it is
            // true, its setter runs Clear on the clone and resets the Translation and Rotation
            // just copied. The following lines then restore the flags, and SetToothMovementInfo
            // restores the movement values.
            info.IsMissing = this.IsMissing;
            info.IsKey = this.IsKey;
            info.IsExelcymosis = this.IsExelcymosis;
            info.IsIntermediate = this.IsIntermediate;
            info.SetToothMovementInfo(this);
            return info;
        }

        #endregion

        /// <summary>
        /// Leaves every field at its default; vectors and transforms are created on first read.
        /// </summary>
        public ToothTreatInfo()
        {
        }

        string toothId;
        /// <summary>
        /// 牙齿 ID
        /// </summary>
        public string ToothId
        {
            get { return toothId; }
            // Raises the event only when the value actually changes, so assigning the same string
            // raises nothing. The other notifying setters below follow the same guard.
            set
            {
                if (toothId != value)
                {
                    toothId = value;
                    this.OnPropertyChanged("ToothId");
                }
            }
        }

        string toothNum;
        /// <summary>
        /// 牙齿编码
        /// </summary>
        public string ToothNum
        {
            get { return toothNum; }
            set
            {
                if (toothNum != value)
                {
                    toothNum = value;
                    this.OnPropertyChanged("ToothNum");
                }
            }
        }

        Transformation realTrans;
        /// <summary>
        /// 真实坐标变换
        /// </summary>
        public Transformation RealTrans
        {
            // A null field is replaced by a new Identity on read, so reading never gives null.
            // After null is assigned, the next read starts from a fresh Identity.
            get
            {
                if (realTrans == null)
                    realTrans = new Identity();
                return realTrans;
            }
            // Also writes the realTransformation field directly, so RealTransformation returns
            // this same object afterwards. Only "RealTrans" and "IsTransformed" are raised, not
            // "RealTransformation".
            set
            {
                if (realTrans != value)
                {
                    realTrans = value;
                    this.OnPropertyChanged("RealTrans");
                    this.realTransformation = value;
                    this.OnPropertyChanged("IsTransformed");
                }
            }
        }

        Transformation realTransformation;
        /// <summary>
        /// Has the same lazy Identity default as RealTrans; setting it leaves RealTrans unchanged.
        /// </summary>
        public Transformation RealTransformation
        {
            get 
            {
                if (realTransformation == null)
                    realTransformation = new Identity();
                return realTransformation; 
            }
            set 
            {
                if (realTransformation != value)
                {
                    realTransformation = value;
                    this.OnPropertyChanged("RealTransformation");
                    this.OnPropertyChanged("IsTransformed");
                }
            }
        }

        Vector3D translation;
        /// <summary>
        /// 真实平移矢量
        /// </summary>
        public Vector3D Translation
        {
            // A null field is replaced on read by a Vector3D from the parameterless constructor.
            // Clear relies on this when it assigns null.
            get
            {
                if (translation == null)
                    translation = new Vector3D();
                return translation;
            }
            set
            {
                if (translation != value)
                {
                    translation = value;
                    this.OnPropertyChanged("Translation");
                    this.OnPropertyChanged("IsTransformed");
                }
            }
        }

        Vector3D rotation;
        /// <summary>
        /// 真实旋转矢量
        /// </summary>
        public Vector3D Rotation
        {
            // Rotation has the same lazy default as Translation.
            get
            {
                if (rotation == null)
                    rotation = new Vector3D();
                return rotation;
            }
            set
            {
                if (rotation != value)
                {
                    rotation = value;
                    this.OnPropertyChanged("Rotation");
                    this.OnPropertyChanged("IsTransformed");
                }
            }
        }

        /// <summary>
        /// 牙齿是否已经移动
        /// </summary>
        public bool IsTransformed
        {
            // && binds tighter than ||, so this is true when either vector has nonzero length:
            // Translation (0,0,0) with Rotation (0,0,0.1) gives true. Reading it creates the
            // vectors if their fields are null, which makes the null tests always true. RealTrans
            // and RealTransformation are not consulted.
            get
            {
                return Translation != null && Translation.Length != 0 || Rotation != null && Rotation.Length != 0;
            }
        }

        bool isInitial;
        /// <summary>
        /// 是否为初始牙列
        /// </summary>
        public bool IsInitial
        {
            get { return isInitial; }
            set
            {
                if (isInitial != value)
                {
                    isInitial = value;
                    this.OnPropertyChanged("IsInitial");
                }
            }
        }

        bool isMissing;
        public bool IsMissing
        {
            get { return isMissing; }
            set
            {
                if (isMissing != value)
                {
                    isMissing = value;
                    this.OnPropertyChanged("IsMissing");
                    // Only a change to true runs Clear; setting the flag back to false restores
                    // nothing that Clear removed.
                    if(isMissing)
                        Clear();
                }
            }
        }

        bool isExelcymosis;
        /// <summary>
        /// 是否翘动
        /// </summary>
        public bool IsExelcymosis
        {
            get { return isExelcymosis; }
            set
            {
                if (isExelcymosis != value)
                {
                    isExelcymosis = value;
                    this.OnPropertyChanged("IsExelcymosis");
                }
            }
        }

        bool isKey;
        /// <summary>
        /// 是否为关键牙
        /// </summary>
        public bool IsKey
        {
            get { return isKey; }
            set
            {
                if (isKey != value)
                {
                    isKey = value;
                    this.OnPropertyChanged("IsKey");
                }
            }
        }

        bool isIntermediate;
        /// <summary>
        /// 是否是中间牙
        /// </summary>
        public bool IsIntermediate
        {
            get { return isIntermediate; }
            set
            {
                if (isIntermediate != value)
                {
                    isIntermediate = value;
                    this.OnPropertyChanged("IsIntermediate");
                }
            }
        }

        /// <summary>
        /// 基牙宽度
        /// </summary>
        double width;

        /// <summary>
        /// 基牙宽度
        /// </summary>
        public double Width
        {
            get { return width; }
            // Notifies on change; WriteXml saves the value only when it is positive.
            set { if (width != value) { width = value; OnPropertyChanged("Width"); } }
        }

        bool isOver;
        /// <summary>
        /// 自动排牙是否结束
        /// </summary>
        public bool IsOver
        {
            get { return isOver; }
            set
            {
                if (isOver != value)
                {
                    isOver = value;
                    this.OnPropertyChanged("IsOver");
                }
            }
        }


        /// <summary>
        /// This and the following movement values, actual and designed, are plain stored fields
        /// without change notification, so bindings do not see updates to them.
        /// </summary>
        double translationMesialDelta;
        /// <summary>
        /// 近远中向移动
        /// </summary>
        public double TranslationMesialDelta
        {
            get { return translationMesialDelta; }
            set
            {
                translationMesialDelta = value;
            }
        }

        double translationExtrusionDelta;
        /// <summary>
        /// 垂直离边量
        /// </summary>
        public double TranslationExtrusionDelta
        {
            get { return translationExtrusionDelta; }
            set
            {
                translationExtrusionDelta = value;
            }
        }

        double translationBuccalDelta;
        /// <summary>
        /// 前后侧移动量
        /// </summary>
        public double TranslationBuccalDelta
        {
            get { return translationBuccalDelta; }
            set
            {
                translationBuccalDelta = value;
            }
        }

        double rotationTraverseAngle;
        /// <summary>
        /// 横行-COG
        /// </summary>
        public double RotationTraverseAngle
        {
            get { return rotationTraverseAngle; }
            set
            {
                rotationTraverseAngle = value;
            }
        }

        double rotationCrownAxisAngle;
        /// <summary>
        /// 牙冠轴向
        /// </summary>
        public double RotationCrownAxisAngle
        {
            get { return rotationCrownAxisAngle; }
            set
            {
                rotationCrownAxisAngle = value;
            }
        }

        double overturnCrownTipAngle;
        /// <summary>
        /// 牙冠倾斜度
        /// </summary>
        public double OverturnCrownTipAngle
        {
            get { return overturnCrownTipAngle; }
            set
            {
                overturnCrownTipAngle = value;
            }
        }

        double overturnRootTorqueAngle;
        /// <summary>
        /// 牙根转矩
        /// </summary>
        public double OverturnRootTorqueAngle
        {
            get { return overturnRootTorqueAngle; }
            set
            {
                overturnRootTorqueAngle = value;
            }
        }

        double translationMesialDeltaDesigned;
        /// <summary>
        /// 近远中向移动设计值
        /// </summary>
        public double TranslationMesialDeltaDesigned
        {
            get { return translationMesialDeltaDesigned; }
            set
            {
                translationMesialDeltaDesigned = value;
            }
        }

        double translationExtrusionDeltaDesigned;
        /// <summary>
        /// 垂直离边量设计值
        /// </summary>
        public double TranslationExtrusionDeltaDesigned
        {
            get { return translationExtrusionDeltaDesigned; }
            set
            {
                translationExtrusionDeltaDesigned = value;
            }
        }

        double translationBuccalDeltaDesigned;
        /// <summary>
        /// 前后侧移动量设计值
        /// </summary>
        public double TranslationBuccalDeltaDesigned
        {
            get { return translationBuccalDeltaDesigned; }
            set
            {
                translationBuccalDeltaDesigned = value;
            }
        }

        /// <summary>
        /// Backs RotationTraverseAnleDesigned; XML and SetToothMovementInfo use the property name,
        /// not this field name.
        /// </summary>
        double rotationTraverseAngleDesigned;
        /// <summary>
        /// 横行 - COG设计值
        /// </summary>
        public double RotationTraverseAnleDesigned
        {
            get { return rotationTraverseAngleDesigned; }
            set
            {
                rotationTraverseAngleDesigned = value;
            }
        }

        double rotationCrownAxisAngleDesigned;
        /// <summary>
        /// 牙冠轴向设计值
        /// </summary>
        public double RotationCrownAxisAngleDesigned
        {
            get { return rotationCrownAxisAngleDesigned; }
            set
            {
                rotationCrownAxisAngleDesigned = value;
            }
        }

        double overturnCrownTipAngleDesigned;
        /// <summary>
        /// 牙冠倾斜度设计值
        /// </summary>
        public double OverturnCrownTipAngleDesigned
        {
            get { return overturnCrownTipAngleDesigned; }
            set
            {
                overturnCrownTipAngleDesigned = value;
            }
        }

        double overturnRootTorqueAngleDesigned;
        /// <summary>
        /// 牙根转矩设计值
        /// </summary>
        public double OverturnRootTorqueAngleDesigned
        {
            get { return overturnRootTorqueAngleDesigned; }
            set
            {
                overturnRootTorqueAngleDesigned = value;
            }
        }


        /// <summary>
        /// 近远中向移动偏差
        /// </summary>
        public double TranslationMesialDiffer
        {
            // Actual minus designed, computed on each read: 1.5 moved against 1.0 designed gives
            // 0.5, and a shortfall gives a negative value. The six Differ properties below work
            // the same way.
            get { return TranslationMesialDelta - TranslationMesialDeltaDesigned; }
        }

        /// <summary>
        /// 垂直离边量偏差
        /// </summary>
        public double TranslationExtrusionDiffer
        {
            get { return TranslationExtrusionDelta - TranslationExtrusionDeltaDesigned; }
        }

        /// <summary>
        /// 前后侧移动量偏差
        /// </summary>
        public double TranslationBuccalDiffer
        {
            get { return TranslationBuccalDelta - TranslationBuccalDeltaDesigned; }
        }

        /// <summary>
        /// 横行 - COG偏差
        /// </summary>
        public double RotationTraverseAngleDiffer
        {
            // Pairs RotationTraverseAngle with the RotationTraverseAnleDesigned property.
            get { return RotationTraverseAngle - RotationTraverseAnleDesigned; }
        }

        /// <summary>
        /// 牙冠轴向偏差
        /// </summary>
        public double RotationCrownAxisAngleDiffer
        {
            get { return RotationCrownAxisAngle - RotationCrownAxisAngleDesigned; }
        }

        /// <summary>
        /// 牙冠倾斜度偏差
        /// </summary>
        public double OverturnCrownTipAngleDiffer
        {
            get { return OverturnCrownTipAngle - OverturnCrownTipAngleDesigned; }
        }

        /// <summary>
        /// 牙根转矩偏差
        /// </summary>
        public double OverturnRootTorqueAngleDiffer
        {
            get { return OverturnRootTorqueAngle - OverturnRootTorqueAngleDesigned; }
        }

        /// <summary>
        /// 放缩系数
        /// </summary>
        double scaleValue;
        /// <summary>
        /// 放缩系数
        /// </summary>
        public double ScaleValue
        {
            get { return scaleValue; }
            set
            {
                // Assigns only on change but raises no notification, unlike the guarded setters
                // above.
                if (scaleValue != value)
                {
                    scaleValue = value;
                }
            }
        }

        /// <summary>
        /// 迭代次数
        /// </summary>
        int scaleCount;
        /// <summary>
        /// 迭代次数
        /// </summary>
        public int ScaleCount
        {
            get { return scaleCount; }
            set
            {
                // ScaleCount is an int, and WriteXml saves it only when it is above zero.
                if (scaleCount != value)
                {
                    scaleCount = value;
                }
            }
        }

        /// <summary>
        /// 是否闭合
        /// </summary>
        bool isPonticClosed;
        /// <summary>
        /// 是否闭合
        /// </summary>
        public bool IsPonticClosed
        {
            get { return isPonticClosed; }
            set
            {
                if (isPonticClosed != value)
                {
                    isPonticClosed = value;
                }
            }
        }

        /// <summary>
        /// 最终平移
        /// </summary>
        Vector3D scaleTrans;
        /// <summary>
        /// 最终平移
        /// </summary>
        public Vector3D ScaleTrans
        {
            // Unlike Translation and Rotation there is no lazy default, so this returns null until
            // a value is assigned.
            get { return scaleTrans; }
            set
            {
                if (scaleTrans != value)
                {
                    scaleTrans = value;
                }
            }
        }

        /// <summary>
        /// 清除实际的移动值
        /// </summary>
        public void Clear()
        {
            // Resets the movement state but leaves identity, RealTrans, RealTransformation,
            // IsInitial, IsExelcymosis, IsOver, Width, the scale values and IsMissing itself as
            // they are.
            this.IsKey = false;
            this.IsIntermediate = false;
            // 清除实际平移缩放值
            this.Translation = null;
            this.Rotation = null;
            // 清除实际像限值参数
            SetToothMovementInfo(new ToothTreatInfo());
        }

        /// <summary>
        /// 设置牙齿移动状态
        /// </summary>
        /// <param name="treatInfo"></param>
        public void SetToothMovementInfo(ToothTreatInfo treatInfo)
        {
            // Copies seven actual and seven designed values from treatInfo and nothing else,
            // raising no change notifications. A null treatInfo throws NullReferenceException on
            // this first read.
            TranslationMesialDelta = treatInfo.TranslationMesialDelta;
            TranslationExtrusionDelta = treatInfo.TranslationExtrusionDelta;
            TranslationBuccalDelta = treatInfo.TranslationBuccalDelta;
            RotationTraverseAngle = treatInfo.RotationTraverseAngle;
            RotationCrownAxisAngle = treatInfo.RotationCrownAxisAngle;
            OverturnCrownTipAngle = treatInfo.OverturnCrownTipAngle;
            OverturnRootTorqueAngle = treatInfo.OverturnRootTorqueAngle;
            // The designed values are copied as well, so afterwards every Differ property here
            // matches the one on treatInfo.
            TranslationMesialDeltaDesigned = treatInfo.TranslationMesialDeltaDesigned;
            TranslationExtrusionDeltaDesigned = treatInfo.TranslationExtrusionDeltaDesigned;
            TranslationBuccalDeltaDesigned = treatInfo.TranslationBuccalDeltaDesigned;
            RotationTraverseAnleDesigned = treatInfo.RotationTraverseAnleDesigned;
            RotationCrownAxisAngleDesigned = treatInfo.RotationCrownAxisAngleDesigned;
            OverturnCrownTipAngleDesigned = treatInfo.OverturnCrownTipAngleDesigned;
            OverturnRootTorqueAngleDesigned = treatInfo.OverturnRootTorqueAngleDesigned;
        }
    }
}
