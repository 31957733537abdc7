/*
 * Models one step of a dental treatment plan on top of StepBase. It adds brackets, attachments,
 * IPR additions and removals, notes, and two change events. It reads and writes itself as XML in
 * two ways. The XmlReader reader expects child sections in the order WriteXml emits them and
 * passes some of them to the XElement readers of this class and StepBase. It also turns each
 * tooth's TreatInfos entry into a translation plus rotation, either applied to a denture's teeth
 * or returned for one tooth. Static helpers find the tooth an attachment or cutting belongs to.
 * The small StepCutting and event-argument classes at the end support this.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using cymeTo.MethodAlgorithm;
using System.Collections.ObjectModel;
using cymeTo.Core.Helpers;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Linq;
using cymeTo.Core.Extensions;
using cymeTo.Core.Model;
using System.Xml;
using cymeTo.Algorithm3D;
using cymeTo.SkullMeasurements;
using System.Xml.Schema;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// Each IPR add, remove or change goes through the IPR methods, which raise IPRModified. The
    /// denture_ handlers turn denture edits into DentModified.
    /// </summary>
    [Serializable]
    public class DentalTreatmentStep : StepBase, IXmlSerializable
    {
        #region IXmlSerializable 成员

        /// <summary>
        /// Returns null, as IXmlSerializable expects when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads StepBase data from the element, then appends any Bracket and Attachment children
        /// found under Brackets and Attachments sections. A null element returns with nothing
        /// changed. Items are added to the existing collections rather than replacing them, so
        /// reading twice into the same step duplicates entries.
        /// </summary>
        public void ReadXml(XElement element)
        {
            if (null == element)
            {
                return;
            }
            // StepBase reads its own attributes and sections from the same element before the
            // collections here are filled.
            base.ReadXml(element);
            // An element with no children still gets its StepBase attributes read above, but no
            // brackets or attachments.
            if (element.HasElements)
            {
                XElement temp;
                temp = element.Element("Brackets");
                if (null != temp)
                {
                    // The collection is created only when missing. A present but empty section,
                    // e.g. <Brackets/>, still leaves an empty collection instead of null.
                    if (null == Brackets)
                    {
                        Brackets = new ObservableCollection<Bracket>();
                    }
                    if (temp.HasElements)
                    {
                        // Only children named Bracket are read; differently named children inside
                        // the section are ignored.
                        foreach (XElement ele in temp.Elements("Bracket").Select(ele => ele))
                        {
                            Bracket bracket = new Bracket();
                            bracket.ReadXml(ele);
                            Brackets.Add(bracket);
                        }
                    }
                }
                // Same pattern as Brackets: a missing section leaves Attachments untouched, and an
                // empty one creates an empty collection.
                temp = element.Element("Attachments");
                if (null != temp)
                {
                    if (null == Attachments)
                    {
                        Attachments = new ObservableCollection<Attachment>();
                    }
                    if (temp.HasElements)
                    {
                        foreach (XElement ele in temp.Elements("Attachment").Select(ele => ele))
                        {
                            Attachment attachment = new Attachment();
                            attachment.ReadXml(ele);
                            Attachments.Add(attachment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one step from the reader. The element's attributes go through StepBase's XElement
        /// reader and then the local attributes here. The child sections follow in writer order.
        /// The reader ends just past the step's end tag, or past the element itself when it is
        /// self-closing.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // If the current content is not an element named with this type's XML root, the method
            // returns with the reader left where MoveToContent put it, and nothing is read.
            if (XmlNodeType.Element != reader.MoveToContent() || (reader.LocalName != cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(DentalTreatmentStep)))) return;

            // The attributes StepBase writes (KeyFrameName, IsJump, TypeName, gingiva UVs, planes,
            // JumpTransformation ...) are read by its XElement reader.
            XElement attributes = new XElement(reader.LocalName);
            // Every attribute, namespace included, is copied into a detached element so the
            // XElement-based StepBase reader can parse attributes that arrived through an
            // XmlReader.
            while (reader.MoveToNextAttribute())
            {
                attributes.SetAttributeValue(XName.Get(reader.LocalName, reader.NamespaceURI), reader.Value);
            }
            // MoveToNextAttribute leaves the reader on the last attribute. Without moving back,
            // the indexer lookups, IsEmptyElement and ReadStartElement below would act on an
            // attribute node.
            reader.MoveToElement();
            base.ReadXml(attributes);

            // A missing attribute keeps the current value. bool.Parse accepts True or False in any
            // letter case and throws FormatException on anything else.
            string isInitial = reader["IsInitial"];
            if (null != isInitial)
            {
                IsInitial = bool.Parse(isInitial);
            }
            string isKey = reader["IsKey"];
            if (null != isKey)
            {
                IsKey = bool.Parse(isKey);
            }
            string isFinal = reader["IsFinal"];
            if (null != isFinal)
            {
                IsFinal = bool.Parse(isFinal);
            }
            string isOver = reader["IsOver"];
            if (null != isOver)
            {
                IsOver = bool.Parse(isOver);
            }

            string notes = reader["Notes"];
            if (null != notes)
            {
                Notes = notes;
            }
            string id = reader["Id"];
            if (null != id)
            {
                Id = id;
            }
            // The attribute holds the enum's integer value, converted with the ToInt32 extension
            // and cast to OrderType.
            string stepOrderType = reader["StepOrderType"];
            if (null != stepOrderType)
            {
                StepOrderType = (OrderType)stepOrderType.ToInt32();
            }

            // A self-closing step element has no sections. Read consumes it and leaves the reader
            // on the following node.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            // Child sections are read in the fixed order WriteXml writes them: TreatInfos, the other
            // StepBase sections, Brackets, Attachments, AddedIPRs, RemovedIPRs. Each is optional, but a section placed out of this order is not read
            // before the closing ReadEndElement.
            reader.ReadStartElement();

            // Each ToothTreatInfo is deserialized while the next element carries that type's root
            // name. TreatInfos is created only on the first item, so an empty section leaves it as
            // it was, null included.
            if (XmlNodeType.Element == reader.MoveToContent() && reader.LocalName == "TreatInfos")
            {
                if (reader.IsEmptyElement) //判断当前元素内容是否为空
                {
                    reader.Read();
                }
                else
                {
                    reader.ReadStartElement();
                    string rootElementName = cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(ToothTreatInfo));
                    XmlSerializer itemSerializer = new XmlSerializer(typeof(ToothTreatInfo));
                    while (XmlNodeType.Element == reader.MoveToContent()
                        && reader.LocalName == rootElementName)
                    {
                        if (null == TreatInfos)
                        {
                            TreatInfos = new ObservableCollection<ToothTreatInfo>();
                        }
                        // Deserialize consumes the whole item element and leaves the reader on the
                        // next node, which is what moves the while loop forward.
                        TreatInfos.Add((ToothTreatInfo)itemSerializer.Deserialize(reader));
                    }
                    // ReadEndElement needs the reader on the section's end tag. A child with
                    // another name left inside TreatInfos makes it throw XmlException.
                    reader.ReadEndElement();
                }
            }

            // ReadSections collects whichever of these sections follow, in any order among
            // themselves. They are handed to StepBase's XElement reader as children of one wrapper
            // element.
            base.ReadXml(ReadSections(reader, "MaxIPRSiteValueInfoSet", "UpperWidth", "LowerWidth", "UpperToothCuts", "LowerToothCuts", "UpperRemovalAmount", "LowerRemovalAmount"));

            if (XmlNodeType.Element == reader.MoveToContent() && reader.LocalName == "Brackets")
            {
                if (reader.IsEmptyElement) //判断当前元素内容是否为空
                {
                    reader.Read();
                }
                else
                {
                    reader.ReadStartElement();
                    string rootElementName = cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(Bracket));
                    XmlSerializer itemSerializer = new XmlSerializer(typeof(Bracket));
                    while (XmlNodeType.Element == reader.MoveToContent()
                        && reader.LocalName == rootElementName)
                    {
                        // As in the XElement reader, Brackets is created on the first item only
                        // and otherwise appended to.
                        if (null == Brackets)
                        {
                            Brackets = new ObservableCollection<Bracket>();
                        }
                        // Read through Bracket's XElement reader, which also reads its own
                        // attributes (the XmlReader one of the base reads the frame only).
                        Bracket bracket = new Bracket();
                        // XNode.ReadFrom on an element node returns that whole element as an
                        // XElement and moves the reader past it.
                        bracket.ReadXml((XElement)XNode.ReadFrom(reader));
                        Brackets.Add(bracket);
                    }
                    reader.ReadEndElement();
                }
            }

            // The Attachments section is wrapped and sent through this class's XElement reader.
            // That reader passes the wrapper to StepBase's reader too, then appends any Attachment
            // children.
            ReadXml(ReadSections(reader, "Attachments"));

            #region IPRs
            // Each IPR child is deserialized with XmlSerializer and appended to AddedIPRs. Unlike
            // TreatInfos and Brackets, no collection is created here.
            if (XmlNodeType.Element == reader.MoveToContent() && reader.LocalName == "AddedIPRs")
            {
                if (reader.IsEmptyElement) //判断当前元素内容是否为空
                {
                    reader.Read();
                }
                else
                {
                    reader.ReadStartElement();
                    XmlSerializer itemSerializer = new XmlSerializer(typeof(IPR));
                    while (XmlNodeType.Element == reader.MoveToContent()
                        && reader.LocalName == "IPR")
                    {
                        IPR ipr = (IPR)itemSerializer.Deserialize(reader);
                        AddedIPRs.Add(ipr);
                        reader.Read();
                    }
                    reader.ReadEndElement();
                }
            }
            if (XmlNodeType.Element == reader.MoveToContent() && reader.LocalName == "RemovedIPRs")
            {
                // All removed IPR ids sit in one attribute, split on comma or pipe and trimmed.
                // For example, "a, b|c" gives a, b and c. When the attribute is present, the
                // collection is replaced rather than appended to.
                string ids = reader["Ids"];
                if (null != ids)
                {
                    RemovedIPRIds = new ObservableCollection<string>(ids.Split(',', '|').Select(t => t.Trim()));
                }
                // WriteXml writes RemovedIPRs with no content, so one Read steps past the whole
                // element.
                reader.Read();
            }
            #endregion
            // Closes the step element. An unread or out-of-order child still ahead makes this
            // throw XmlException.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Moves the next sibling sections with one of the given names into an element for the
        /// XElement readers.
        /// </summary>
        private static XElement ReadSections(XmlReader reader, params string[] names)
        {
            // Stops at the first element whose name is not listed, or at an end tag. Only adjacent
            // listed sections are gathered, and each ReadFrom advances the reader past the section
            // it copies.
            XElement sections = new XElement("Sections");
            while (XmlNodeType.Element == reader.MoveToContent() && names.Contains(reader.LocalName))
            {
                sections.Add(XNode.ReadFrom(reader));
            }
            return sections;
        }

        /// <summary>
        /// Flattens the transformation matrix row by row into comma-separated values in the invariant
        /// culture. For example, a 4x4 identity gives 16 numbers starting "1,0,0,0,0,1,…".
        /// </summary>
        public static string TransformationToString(Transformation transformation)
        {
            List<double> list = new List<double>();
            double[,] matrix = transformation.Matrix;
            // Bounds come from the array itself, so the loops fit whatever dimensions and lower
            // bounds the matrix has.
            int GetUpperBound0 = matrix.GetUpperBound(0);
            int GetUpperBound1 = matrix.GetUpperBound(1);
            for (int i = matrix.GetLowerBound(0); i <= GetUpperBound0; i++)
            {
                for (int j = matrix.GetLowerBound(1); j <= GetUpperBound1; j++)
                {
                    double item = matrix[i, j];
                    list.Add(item);
                }
            }
            // The invariant culture keeps '.' as the decimal mark. For example, 0.5 is written
            // 0.5, not 0,5, which would clash with the comma separator.
            return string.Join(",", list.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Writes Notes as an attribute, then StepBase's output, then Brackets, Attachments,
        /// AddedIPRs and RemovedIPRs. Sections whose collections are null or empty are skipped
        /// entirely, so a reader sees no element for them. An exception stops writing where it
        /// occurred and is not rethrown; with a debugger attached, execution breaks first.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            try
            {
                // Notes is an attribute, so it goes before the children base.WriteXml writes.
                if (Notes != null)
                    writer.WriteAttributeString("Notes", Notes);
                base.WriteXml(writer);

                if (Brackets != null && Brackets.Count > 0)
                {
                    writer.WriteStartElement("Brackets");
                    XmlSerializer itemSerializer = new XmlSerializer(typeof(Bracket));
                    foreach (Bracket item in Brackets)
                    {
                        // Each item is written by XmlSerializer under the element name that
                        // serializer gives the type.
                        itemSerializer.Serialize(writer, item);
                    }
                    writer.WriteEndElement();
                }

                if (Attachments != null && Attachments.Count > 0)
                {
                    writer.WriteStartElement("Attachments");
                    XmlSerializer itemSerializer = new XmlSerializer(typeof(Attachment));
                    foreach (Attachment item in Attachments)
                    {
                        itemSerializer.Serialize(writer, item);
                    }
                    writer.WriteEndElement();
                }
                #region IPR
                if (AddedIPRs != null && AddedIPRs.Count > 0)
                {
                    writer.WriteStartElement("AddedIPRs");
                    XmlSerializer itemSerializer = new XmlSerializer(typeof(IPR));
                    foreach (IPR item in AddedIPRs)
                    {
                        itemSerializer.Serialize(writer, item);
                    }
                    writer.WriteEndElement();
                }
                if (RemovedIPRIds != null && RemovedIPRIds.Count > 0)
                {
                    writer.WriteStartElement("RemovedIPRs");
                    // Ids are joined with commas only; the reader splits on either comma or pipe.
                    writer.WriteAttributeString("Ids", string.Join(",", RemovedIPRIds));
                    writer.WriteEndElement();
                }
                #endregion
            }
            catch (System.Exception)
            {
                if (Debugger.IsAttached) Debugger.Break();
            }
        }
        #endregion

        /// <summary>
        /// Weak reference to the denture last returned by GetStepDenture. It serves as a cache
        /// without keeping that denture alive.
        /// </summary>
        private WeakReference _wrDenture;

        public bool IsDoctorKey;

        /// <summary>
        /// Deep-copies TreatInfos by cloning each entry, and copies the four step flags and Notes.
        /// Brackets, attachments, IPR lists, Id, KeyFrameName and StepOrderType are not set on the
        /// copy.
        /// </summary>
        public override object Clone()
        {
            DentalTreatmentStep step = new DentalTreatmentStep();

            if (TreatInfos != null)
            {
                step.TreatInfos = new ObservableCollection<ToothTreatInfo>();
                foreach (ToothTreatInfo info in TreatInfos)
                {
                    step.TreatInfos.Add((ToothTreatInfo)info.Clone());
                }
            }
            step.IsInitial = IsInitial;
            step.IsKey = IsKey;
            step.IsFinal = IsFinal;
            step.IsOver = IsOver;

            step.Notes = Notes;
            return step;
        }

        public DentalTreatmentStep()
        {
        }
        /// <summary>
        /// Copies KeyFrameName, StepOrderType and the step flags from another step, and clones each
        /// of its TreatInfos into a new collection. Brackets, attachments, IPRs and Notes start
        /// unset.
        /// </summary>
        public DentalTreatmentStep(StepBase anotherStep)
        {
            KeyFrameName = anotherStep.KeyFrameName;
            StepOrderType = anotherStep.StepOrderType;
            IsInitial = anotherStep.IsInitial;
            IsKey = anotherStep.IsKey;
            IsFinal = anotherStep.IsFinal;
            IsOver = anotherStep.IsOver;
            TreatInfos = new ObservableCollection<ToothTreatInfo>();
            anotherStep.TreatInfos.ForEach(item =>
                {
                    this.TreatInfos.Add((ToothTreatInfo)item.Clone());
                });
        }

        ObservableCollection<Bracket> brackets;
        /// <summary>
        /// 托牙托槽集合
        /// </summary>
        public ObservableCollection<Bracket> Brackets
        {
            get
            {
                return brackets;
            }
            set
            {
                // Change notification fires only when a different collection instance is assigned.
                // Adding or removing items does not raise it for this property.
                if (brackets != value)
                {
                    brackets = value;
                    OnPropertyChanged("Brackets");
                }
            }
        }

        private ObservableCollection<Attachment> attachments;
        /// <summary>
        /// 托牙附件集合
        /// </summary>
        public ObservableCollection<Attachment> Attachments
        {
            get
            {
                return attachments;
            }
            set
            {
                // The setter routes through UpdateAttachments, so the same notification can be
                // raised by hand after the existing collection is edited in place.
                if (attachments != value)
                {
                    attachments = value;
                    UpdateAttachments();
                }
            }
        }

        /// <summary>
        /// Raises the Attachments property notification. Call it after changing the collection's
        /// contents, which the setter cannot detect.
        /// </summary>
        public void UpdateAttachments()
        {
            OnPropertyChanged("Attachments");
            
        }

        private bool isUpperAligning;

        private bool isLowerAligning;

        private string notes;
        /// <summary>
        /// 附注
        /// </summary>
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                // Assigning the same string again raises no notification.
                if (notes != value)
                {
                    notes = value;
                    OnPropertyChanged("Notes");
                }
            }
        }



        #region 修改传达 添加Dent ArchModified  Dent及附件修改事件处理

        /// <summary>
        /// Raised through OnDentModified whenever one of the denture_ handlers receives an arch,
        /// attachment or cutting change.
        /// </summary>
        public event DentModifiedEventHandler DentModified;
        /// <summary>
        /// Raised by each IPR add, remove or change method with the IPR concerned, which is null
        /// when IPRChange by id finds no match.
        /// </summary>
        public event IPRModifiedEventHandler IPRModified;

        #region DentalTreatmentStep已弃用
        /// <summary>
        /// Applies each tooth's TreatInfos translation, then rotation, to the given denture's teeth
        /// in place, and caches that denture weakly. Upper tooth i uses TreatInfos[i] and lower
        /// tooth i uses TreatInfos[i + Dent.UpperCount]. Empty tooth slots are skipped, as are zero
        /// translations or rotations. Returns the same denture object.
        /// </summary>
        public Dent GetStepDenture(Dent denture)
        {
            // While the cached denture is still alive, it is returned as is. The argument is
            // ignored and no transformation is applied again.
            if (_wrDenture != null && _wrDenture.IsAlive)
            {
                return _wrDenture.Target as Dent;
            }

            if (TreatInfos != null)
            {
                if (denture.UpperMandible!=null)
                {
                    for (int i = 0; i < denture.UpperMandible.Teeth.Count; i++)
                    {
                        ToothBase tooth = denture.UpperMandible.Teeth[i];
                        if (null != tooth)
                        {
                            if (null != treatInfos[i].Translation && treatInfos[i].Translation != Point3D.Origin)
                            {
                                tooth.Translate(TreatInfos[i].Translation);
                            }

                            if (null != treatInfos[i].Rotation && treatInfos[i].Rotation != Point3D.Origin)
                            {
                                // The rotation is built from the Rotation vector about the tooth's
                                // current Position along the three world axes.
                                tooth.TransformBy(TransformAlgorithms.GetRotation(treatInfos[i].Rotation, tooth.Position,Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ));
                            }
                        }
                    }
                }

                if (denture.LowerMandible!=null)
                {
                    for (int i = 0; i < denture.LowerMandible.Teeth.Count; i++)
                    {
                        ToothBase tooth = denture.LowerMandible.Teeth[i];
                        if (null != tooth)
                        {
                            if (null != treatInfos[i + Dent.UpperCount].Translation && treatInfos[i + Dent.UpperCount].Translation != Point3D.Origin)
                            {
                                tooth.Translate(TreatInfos[i + Dent.UpperCount].Translation);
                            }
                            if (null != treatInfos[i+Dent.UpperCount].Rotation && treatInfos[i+Dent.UpperCount].Rotation != Point3D.Origin)
                            {
                                tooth.TransformBy(TransformAlgorithms.GetRotation(treatInfos[i + Dent.UpperCount].Rotation, tooth.Position, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ));
                            }
                        }

                    }
                }
            }
            // Caching happens even when TreatInfos is null and no tooth was moved.
            _wrDenture = new WeakReference(denture);

            return denture;
        }
        /// <summary>
        /// Empties Brackets, AddedIPRs and RemovedIPRIds in place. Attachments and TreatInfos are
        /// untouched, and no IPRModified events are raised for the cleared IPRs.
        /// </summary>
        public void ResetListDatas()
        {
            if (Brackets != null)
            {
                Brackets.Clear();
            }
            if (AddedIPRs != null)
            {
                AddedIPRs.Clear();
            }
            if (RemovedIPRIds != null)
            {
                RemovedIPRIds.Clear();
            }
        }
        /// <summary>
        /// Builds one tooth's transformation from its TreatInfos entry without moving the tooth.
        /// Numbers up to 16 count as upper, e.g. "3" gives upper index 2 and TreatInfos[2]. Higher
        /// numbers index the lower arch after subtracting 1 and Dent.UpperCount. The result is
        /// identity when both vectors are zero, or when the needed mandible is null.
        /// </summary>
        public Transformation GetTransformationForTooth(Dent denture, string targetToothNum)
        {
            Transformation transformation = new Identity();
            bool isUpper = targetToothNum.ToInt32() <= 16;
            if (denture.UpperMandible != null && isUpper)
            {
                int toothIndex = targetToothNum.ToInt32() - 1;
                ToothBase targetTooth = denture.UpperMandible.Teeth[toothIndex];
                // An empty slot, or an entry that is not a Tooth, is reported as an exception
                // rather than returning identity.
                if (null == targetTooth || !(targetTooth is Tooth))
                {
                    throw new Exception("根据 ToothNum 在 Denture.Arch 中未找到对应的牙齿");
                }

                string toothId = string.Format("Tooth_{0}", (toothIndex + 1).ToString());
                if (null != treatInfos[toothIndex].Translation && treatInfos[toothIndex].Translation != Point3D.Origin)
                {
                    transformation = new Translation(treatInfos[toothIndex].Translation);
                }

                if (null != treatInfos[toothIndex].Rotation && treatInfos[toothIndex].Rotation != Point3D.Origin)
                {
                    // The translation, or identity when there is none, is multiplied by the
                    // rotation about the tooth's Position, so one Transformation carries both.
                    transformation *= TransformAlgorithms.GetRotation(treatInfos[toothIndex].Rotation, targetTooth.Position, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
                }
            }
            if (denture.LowerMandible != null && !isUpper)
            {
                int toothIndex = targetToothNum.ToInt32() - 1 - Dent.UpperCount;
                ToothBase targetTooth = denture.LowerMandible.Teeth[toothIndex];
                if (null == targetTooth || !(targetTooth is Tooth))
                {
                    throw new Exception("根据 ToothNum 在 Denture.Arch 中未找到对应的牙齿");
                }

                string toothId = string.Format("Tooth_{0}", (toothIndex + 1 + Dent.UpperCount).ToString());
                // For the lower arch, the TreatInfos index adds Dent.LowerCount to the lower-arch
                // tooth index.
                if (null != treatInfos[toothIndex + Dent.LowerCount].Translation && treatInfos[toothIndex + Dent.LowerCount].Translation != Point3D.Origin)
                {
                    transformation = new Translation(treatInfos[toothIndex + Dent.LowerCount].Translation);
                }

                if (null != treatInfos[toothIndex + Dent.LowerCount].Rotation && treatInfos[toothIndex + Dent.LowerCount].Rotation != Point3D.Origin)
                {
                    transformation *= TransformAlgorithms.GetRotation(treatInfos[toothIndex + Dent.LowerCount].Rotation, targetTooth.Position, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
                }
            }
            return transformation;
        }
        #endregion

        /// <summary>
        /// A step with at least one bracket is always a BracketAligner order. Otherwise the plan's
        /// current order applies.
        /// </summary>
        public override OrderType GetOrderTypeWithStep(DentalPlan plan)
        {
            if (IsBracketStep())
            {
                return OrderType.BracketAligner;
            }
            else
            {
                return plan.CurrentOrder;
            }
        }
        private bool IsBracketStep()
        {
            if ( Brackets != null && Brackets.Count>0 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only SingleAttachment is resolved, by matching TargetToothNum against each non-null
        /// tooth's Num. Any other attachment type, or no match, throws. SingleOrDefault also throws
        /// InvalidOperationException if two teeth share the number.
        /// </summary>
        public static ToothBase GetTargetTooth(AttachmentBase attachment, Dent denture)
        {
            ToothBase targetTooth = null;
            // Regular Attachment
            if (attachment is SingleAttachment)
            {
                targetTooth = denture.Teeth.SingleOrDefault(t => t != null && t.Num == ((SingleAttachment)attachment).TargetToothNum);
            }
            if (null == targetTooth)
            {
                throw new Exception("Can not figure out attached tooth!");
            }

            return targetTooth;
        }
        /// <summary>
        /// Fails with the same exception as GetTargetTooth when no tooth is found; otherwise the
        /// denture decides the arch.
        /// </summary>
        public static bool GetIsUpper(AttachmentBase attachment, Dent denture)
        {
            ToothBase targetTooth = GetTargetTooth(attachment, denture);
            return denture.GetIsUpper(targetTooth);
        }
        public static bool GetIsLower(AttachmentBase attachment, Dent denture)
        {
            ToothBase targetTooth = GetTargetTooth(attachment, denture);
            return denture.GetIsLower(targetTooth);
        }

        /// <summary>
        /// Matches by tooth Id and returns null when nothing matches, unlike the attachment
        /// overload. The GetIsUpper and GetIsLower cutting overloads turn that null into an
        /// exception.
        /// </summary>
        public static ToothBase GetTargetTooth(CuttingBase cutting, Dent denture)
        {
            // Regular Cutting
            return denture.Teeth.SingleOrDefault(t => t != null && t.Id == cutting.TargetToothId);
        }
        public bool GetIsUpper(CuttingBase cutting, Dent denture)
        {
            ToothBase targetTooth = GetTargetTooth(cutting, denture);
            if (null == targetTooth)
            {
                throw new Exception("Can not figure out cut tooth!");
            }

            return denture.GetIsUpper(targetTooth);
        }
        public bool GetIsLower(CuttingBase cutting, Dent denture)
        {
            ToothBase targetTooth = GetTargetTooth(cutting, denture);
            if (null == targetTooth)
            {
                throw new Exception("Can not figure out cut tooth!");
            }

            return denture.GetIsLower(targetTooth);
        }

        #region Tooth Method
        /// <summary>
        /// Adds shift to the tooth's accumulated intrusion/extrusion value and returns the matching
        /// translation, direction times shift, without moving the tooth; applying it is up to the
        /// caller. With a unit direction and shift 0.5, the translation is 0.5 long.
        /// </summary>
        public Translation ToothExtrudeIntrude(ToothBase selectedTooth, Vector3D direction, double shift)
        {
            selectedTooth.IntrusionExtrusion += shift;
            return new Translation(direction * shift);
        }
        public Translation ToothTranslateBuccalLingual(ToothBase selectedTooth, Vector3D direction, double shift)
        {
            selectedTooth.TranslationBuccalLingual += shift;
            return new Translation(direction * shift);
        }
        public Translation ToothTranslateMesialDistal(ToothBase selectedTooth, Vector3D direction, double shift)
        {
            selectedTooth.TranslationMesialDistal += shift;
            return new Translation(direction * shift);
        }
        /// <summary>
        /// Like the translation methods, this updates only the tooth's accumulated value and
        /// returns a Rotation of shift about axis through center for the caller to apply.
        /// </summary>
        public Rotation ToothRotateMesialDistal(ToothBase selectedTooth, Vector3D axis, Point3D center, double shift)
        {
            selectedTooth.RotationMesialDistal += shift;
            return new Rotation(shift, axis, center);
        }
        public Rotation ToothAngulateMesialDistal(ToothBase selectedTooth, Vector3D axis, Point3D center, double shift)
        {
            selectedTooth.AngulationMesialDistal += shift;
            return new Rotation(shift, axis, center);
        }
        /// <summary>
        /// Unlike the methods above, the crown tip and root torque variants update no accumulated
        /// value on the tooth.
        /// </summary>
        public Rotation ToothCrownTipInclinationBuccalLingual(ToothBase selectedTooth, Vector3D axis, Point3D center, double shift)
        {
            return new Rotation(shift, axis, center);
        }
        public Rotation ToothRootTorqueInclinationBuccalLingual(ToothBase selectedTooth, Vector3D axis, Point3D center, double shift)
        {
            return new Rotation(shift, axis, center);
        }

        /// <summary>
        /// These _backup variants look the tooth up by Id, throw when it is absent, and update the
        /// accumulated value. They also move or rotate the tooth at once instead of returning the
        /// transformation.
        /// </summary>
        public void ToothExtrudeIntrude_backup(string id, Vector3D direction, double shift, Dent denture)
        {
            ToothBase selectedTooth = GetTooth(id, denture);
            if (null == selectedTooth)
            {
                throw new Exception("No tooth found!");
            }
            selectedTooth.IntrusionExtrusion += shift;
            Translation trans = new Translation(direction * shift);
            selectedTooth.Translate(direction * shift);
        }
        public void ToothTranslateBuccalLingual_backup(string id, Vector3D direction, double shift, Dent denture)
        {
            ToothBase selectedTooth = GetTooth(id, denture);
            if (null == selectedTooth)
            {
                throw new Exception("No tooth found!");
            }
            selectedTooth.TranslationBuccalLingual += shift;
            selectedTooth.Translate(direction * shift);
        }
        public void ToothTranslateMesialDistal_backup(string id, Vector3D direction, double shift, Dent denture)
        {
            ToothBase selectedTooth = GetTooth(id, denture);
            if (null == selectedTooth)
            {
                throw new Exception("No tooth found!");
            }
            selectedTooth.TranslationMesialDistal += shift;
            selectedTooth.Translate(direction * shift);
        }
        public void ToothRotateMesialDistal_backup(string id, Vector3D axis, Point3D center, double shift, Dent denture)
        {
            ToothBase selectedTooth = GetTooth(id, denture);
            if (null == selectedTooth)
            {
                throw new Exception("No tooth found!");
            }
            selectedTooth.RotationMesialDistal += shift;
            selectedTooth.Rotate(shift, axis, center);
        }
        public void ToothAngulateMesialDistal_backup(string id, Vector3D axis, Point3D center, double shift, Dent denture)
        {
            ToothBase selectedTooth = GetTooth(id, denture);
            if (null == selectedTooth)
            {
                throw new Exception("No tooth found!");
            }
            selectedTooth.AngulationMesialDistal += shift;
            selectedTooth.Rotate(shift, axis, center);
        }
        public void ToothCrownTipInclinationBuccalLingual_backup(string id, Vector3D axis, Point3D center, double shift, Dent denture)
        {
            Entity selectedTooth = GetTooth(id, denture);
            if (null == selectedTooth)
            {
                throw new Exception("No tooth found!");
            }
            selectedTooth.Rotate(shift, axis, center);
        }
        public void ToothRootTorqueInclinationBuccalLingual_backup(string id, Vector3D axis, Point3D center, double shift, Dent denture)
        {
            Entity selectedTooth = GetTooth(id, denture);
            if (null == selectedTooth)
            {
                throw new Exception("No tooth found!");
            }
            selectedTooth.Rotate(shift, axis, center);
        }
        #endregion
        /// <summary>
        /// Keeps, in their original order, the added attachments whose Id is not listed as removed.
        /// SingleOrDefault throws if the removed list holds the same Id twice.
        /// </summary>
        public List<StepAttachment> GetExsitedAttachments(ICollection<StepAttachment> addedAtachments, ICollection<string> removedAttachmentIds)
        {
            List<StepAttachment> toReturn = new List<StepAttachment>();
            foreach (StepAttachment stepAttachment in addedAtachments)
            {
                if (removedAttachmentIds.SingleOrDefault(item => item == stepAttachment.Id) == null)
                {
                    toReturn.Add(stepAttachment);
                }
            }
            return toReturn;
        }
        /// <summary>
        /// A null or empty id throws ArgumentException. Otherwise the single non-null tooth with
        /// that Id is returned, or null if none. Duplicate Ids throw InvalidOperationException.
        /// </summary>
        public ToothBase GetTooth(string id, Dent denture)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Can not be empty!", "id");

            }

            return denture.Teeth.SingleOrDefault(t => t != null && t.Id == id);
        }

        public void CuttingChange(string id)
        {

        }
        #region IPR
        #region 使用快捷IPR方法
        /// <summary>
        /// Removes added IPRs one at a time from the front, raising IPRModified for each so
        /// listeners see every removal. A null AddedIPRs does nothing.
        /// </summary>
        public void IPRNo()
        {
            while (AddedIPRs != null && AddedIPRs.Count > 0)
            {
                IPR removedIpr = AddedIPRs[0];
                AddedIPRs.RemoveAt(0);
                OnIPRModified(removedIpr);
            }
        }
        #endregion

        /// <summary>
        /// No duplicate check is made; the same IPR can be added more than once.
        /// </summary>
        public void IPRAdd(IPR ipr)
        {
            AddedIPRs.Add(ipr);
            OnIPRModified(ipr);
        }
        public void IPRRemove(IPR ipr)
        {
            // Matching is by Id, so the listed IPR is removed even when an equal-Id copy is passed.
            IPR removedIpr = ipr == null ? null : AddedIPRs.SingleOrDefault(a => a.Id.Equals(ipr.Id));
            // A null argument or an Id that is not listed does nothing and raises no event.
            if (removedIpr != null)
            {
                AddedIPRs.Remove(removedIpr);
                OnIPRModified(removedIpr);
            }
        }
        /// <summary>
        /// Sets the value outright. IPRModified is raised even when no IPR has that id, and then
        /// carries null.
        /// </summary>
        public void IPRChange(string iprId, double value)
        {
            IPR ipr = AddedIPRs.SingleOrDefault(i => i.Id == iprId);
            if (ipr != null)
            {
                ipr.Value = value;
            }
            OnIPRModified(ipr);
        }
        /// <summary>
        /// Adds value to the current one rather than replacing it: 0.2 plus 0.1 gives 0.3. The IPR
        /// does not have to be in AddedIPRs.
        /// </summary>
        public void IPRChange(IPR ipr,double value)
        {
            ipr.Value += value;
            OnIPRModified(ipr);
        }
        #endregion

        /// <summary>
        /// The null check lets the step raise the event with no subscribers. Every raise shares the
        /// one Empty args instance.
        /// </summary>
        protected void OnDentModified()
        {
            if (DentModified != null)
            {
                DentModified(this, DentModifiedEventArgs.Empty);
            }
        }
        /// <summary>
        /// A new args object carries the changed IPR to each subscriber.
        /// </summary>
        protected void OnIPRModified(IPR ipr)
        {
            if (IPRModified != null)
            {
                IPRModified(this, new IPRModifiedEventArgs(ipr));
            }
        }

        private void denture_ArchModified(object sender, ArchModifiedEventArgs args)
        {
            OnDentModified();//报告DentalTreatmentStep牙弓出现修改
        }

        /// <summary>
        /// This and the other attachment and cutting handlers all raise the same DentModified
        /// without passing their event details on.
        /// </summary>
        private void denture_AttachmentAdded(object sender, AttachmentAddedEventArgs args)
        {
            OnDentModified();
        }

        private void denture_AttachmentRemoved(object sender, AttachmentRemovedEventArgs args)
        {
            OnDentModified();
        }

        private void denture_AttachmentModified(object sender, AttachmentModifiedEventArgs args)
        {
            OnDentModified();
        }


        private void denture_CuttingAdded(object sender, CuttingAddedEventArgs args)
        {
            OnDentModified();
        }

        private void denture_CuttingRemoved(object sender, CuttingRemovedEventArgs args)
        {
            OnDentModified();
        }

        private void denture_CuttingModified(object sender, CuttingModifiedEventArgs args)
        {
            OnDentModified();
        }
        #endregion
    }

    /// <summary>
    /// Pairs a cutting with a transformation; both are stored as given, without copying.
    /// </summary>
    public class StepCutting
    {
        public CuttingBase Cutting { get; set; }
        public Transformation Transformation { get; set; }
        public StepCutting(CuttingBase cutting, Transformation transformation)
        {
            this.Cutting = cutting;
            this.Transformation = transformation;
        }
    }

    /// <summary>
    /// Carries no data, so one shared Empty instance serves every DentModified raise.
    /// </summary>
    public class DentModifiedEventArgs : EventArgs
    {
        public static readonly DentModifiedEventArgs Empty = new DentModifiedEventArgs();
    }
    /// <summary>
    /// Carries the IPR that was added, removed or changed. It can be null when IPRChange is called
    /// with an unknown id.
    /// </summary>
    public class IPRModifiedEventArgs : EventArgs
    {
        public IPR IPR { get; set; }

        // Our constructor. Just store the properties.
        public IPRModifiedEventArgs(IPR ipr)
        {
            IPR = ipr;
        }
    }
}
