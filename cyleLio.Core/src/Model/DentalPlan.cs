/*
 * Holds one treatment plan and reads and writes it as XML. The plan's parts are identity and
 * patient fields, a dental record, a denture, an ordered collection of steps and measure points.
 * Property setters raise PropertyChanged through ModelBase. The separate Changed event fires when
 * a DentalTreatmentStep hooked by the collection handler reports DentModified. Steps given through
 * the setter or read by ReadXml(XmlReader) are kept as serialized XML, so Revert can later restore
 * attachments, IPRs and treat infos step by step. GetStepIPRs replays each step's added and
 * removed IPRs up to a chosen step.
 */
#region using

using cyleLio.Core.Extensions;
using cymeTo.Core.Helpers;
using cymeTo.SkullMeasurements.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
#endregion

namespace cyleLio.Core.Model
{
    /// <summary>
    /// Implements IXmlSerializable, so XmlSerializer calls ReadXml(XmlReader) and WriteXml instead
    /// of mapping the public properties. ReadXml(XElement) is a second entry point that reads
    /// attributes, record, denture and measure points, but not steps.
    /// </summary>
    [Serializable]
    public class DentalPlan : ModelBase, IIdObject, INamedObject, IXmlSerializable
    {
        #region Collections

        /// <summary>
        /// Raised with empty args when a step hooked in Steps_CollectionChanged raises
        /// DentModified; setting a property of the plan does not raise it.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Counter that numbers placeholder (vacuole) blocks.
        /// </summary>
        public static int TEEN_ID;

        /// <summary>
        /// Each step's type and XML as the steps were last read or given (Steps set, as the
        /// program loads a plan's steps), so Revert can read them again.
        /// </summary>
        [NonSerialized]
        private List<KeyValuePair<Type, string>> lastReadSteps;

        /// <summary>
        /// Replaces the snapshot with each step's runtime type and its serialized XML, in Steps
        /// order. The type is kept because steps are of different StepBase subtypes and each must
        /// be read back with a serializer for its own type.
        /// </summary>
        private void KeepSteps()
        {
            lastReadSteps = new List<KeyValuePair<Type, string>>();
            foreach (StepBase step in Steps)
            {
                var writer = new System.IO.StringWriter();
                // A serializer built for the step's runtime type writes all members of that
                // subtype, not only those declared on StepBase.
                new XmlSerializer(step.GetType()).Serialize(writer, step);
                lastReadSteps.Add(new KeyValuePair<Type, string>(step.GetType(), writer.ToString()));
            }
        }

        /// <summary>
        /// Drops the changes made since the steps were last read or given, of the chosen kinds:
        /// attachments, cuttings (the IPRs a step adds and removes) and movements (the teeth's
        /// treat infos). Each step, found by Id, keeps its object and the kinds not chosen; the
        /// record drops the lines of the kinds chosen.
        /// </summary>
        public void Revert(bool attachments = true, bool cuttings = true, bool movements = true)
        {
            // Neither the Steps setter nor ReadXml(XmlReader) has run yet, so there is no
            // snapshot; the record is left untouched as well.
            if (lastReadSteps == null)
                return;
            foreach (var kept in lastReadSteps)
            {
                // A fresh object is read from each kept string, so the values assigned below come
                // from that copy and never share state with the live steps.
                var read = (StepBase)new XmlSerializer(kept.Key).Deserialize(new System.IO.StringReader(kept.Value));
                // Matched by Id rather than position, so reordered steps still get their own
                // values. A kept step no longer in Steps is skipped, and a step added since the
                // snapshot has no entry and is left alone.
                StepBase step = Steps.FirstOrDefault(s => s.Id == read.Id);
                if (step == null)
                    continue;
                // The whole TreatInfos value is replaced by the read one, not merged.
                if (movements)
                    step.TreatInfos = read.TreatInfos;
                if (cuttings)
                {
                    // Both IPR lists are replaced together, because GetStepIPRs replays adds and
                    // removes of every earlier step; restoring only one would change which IPRs
                    // survive at later steps.
                    step.AddedIPRs = read.AddedIPRs;
                    step.RemovedIPRIds = read.RemovedIPRIds;
                }
                // Only DentalTreatmentStep carries attachments, so other step types skip this
                // branch; the read copy has the same Id and is cast to the same type.
                if (attachments && step is DentalTreatmentStep treatmentStep)
                    treatmentStep.Attachments = ((DentalTreatmentStep)read).Attachments;
            }
            // Runs once per call, after the steps are restored, even when no kept step matched.
            Record.Clear(attachments, cuttings, movements);
        }

        /// <summary>
        /// The plan has changes while its record lists one made since it was read (an attachment,
        /// cutting, arch or tooth line).
        /// </summary>
        public bool HasChanges
        {
            get
            {
                // Record's getter creates a DentalRecord when none is set, so these four checks
                // never meet a null record.
                return Record.AttachmentGeneratedComment.Count > 0 || Record.IPRGeneratedComment.Count > 0
                    || !string.IsNullOrEmpty(Record.ToothArcGeneratedComment) || Record.ToothGeneratedComment.Count > 0;
            }
        }

        /// <summary>
        /// Default order type; ConvertServerDataToLocal maps server codes to this enum but does not
        /// assign this field.
        /// </summary>
        private OrderType currentOrder = OrderType.NormalAligner;

        public OrderType CurrentOrder
        {
            get { return currentOrder; }
            set
            {
                // The equality guard keeps a repeated assignment of the same value from raising
                // PropertyChanged; the other setters in this class with a guard work the same way.
                if (currentOrder != value)
                {
                    currentOrder = value;
                    OnPropertyChanged("CurrentOrder");
                }
            }
        }

        private string id;

        public string Id
        {
            get { return id; }
            // Settable only from this assembly or subclasses; the id constructor and both ReadXml
            // methods set it.
            protected internal set
            {
                if (id != value)
                {
                    id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private DentalRecord record;

        public DentalRecord Record
        {
            get
            {
                // Lazily created, so Record never returns null and WriteXml always writes a
                // DentalRecord element.
                if (record == null)
                {
                    record = new DentalRecord();
                }
                return record;
            }
            set
            {
                if (this.record != value)
                {
                    this.record = value;
                    OnPropertyChanged("Record");
                }
            }
        }

        private Dent denture;

        public Dent Denture
        {
            get { return denture; }
            set
            {
                if (denture != value)
                {
                    denture = value;
                    OnPropertyChanged("Denture");
                }
            }
        }

        /// <summary>
        /// The constructor subscribes to CollectionChanged of this initial collection; the setter
        /// below does not subscribe to a collection it is given.
        /// </summary>
        private ObservableCollection<StepBase> steps = new ObservableCollection<StepBase>();

        public ObservableCollection<StepBase> Steps
        {
            get { return steps; }
            set
            {
                if (this.steps != value)
                {
                    this.steps = value;
                    // The snapshot is taken before PropertyChanged, so handlers that edit the new
                    // steps in response don't change what Revert restores to.
                    KeepSteps();
                    OnPropertyChanged("Steps");
                }
            }
        }

        /// <summary>
        /// 刷新step实例
        /// </summary>
        public void RefreshSteps()
        {
            // Announces Steps again without replacing the collection or taking a new snapshot, so
            // Revert still restores to the last kept state.
            OnPropertyChanged("Steps");
        }

        private ObservableCollection<Int32> lackedTeeth;

        /// <summary>
        /// 缺失的牙齿
        /// </summary>
        public ObservableCollection<Int32> LackedTooth
        {
            get
            {
                if (lackedTeeth == null)
                {
                    lackedTeeth = new ObservableCollection<Int32>();
                }
                return lackedTeeth;
            }
            set
            {
                // No equality check: every assignment raises PropertyChanged, and a stored null is
                // replaced by a new empty collection on the next read.
                lackedTeeth = value;
                OnPropertyChanged("LackedTooth");
            }
        }

        /// <summary>
        /// -1 is the default and the value WriteXml leaves out of the XML.
        /// </summary>
        private int overStepIndex = -1;

        public int OverStepIndex
        {
            get { return overStepIndex; }
            set
            {
                if (overStepIndex != value)
                {
                    overStepIndex = value;
                    OnPropertyChanged("OverStepIndex");
                    // HasOverSteps is derived from OverStepIndex, so its change is announced here
                    // too.
                    OnPropertyChanged("HasOverSteps");

                    if (Steps != null)
                    {
                        // Each step at or after the index is marked over and each earlier one is
                        // cleared. With 5 steps and value 3, steps 0 to 2 get false and steps 3
                        // and 4 get true. Steps added afterwards are not updated by this loop.
                        for (int i = 0; i < Steps.Count; i++)
                        {
                            Steps[i].IsOver = i >= value;
                        }
                    }
                }
            }
        }

        public bool HasOverSteps
        {
            // True for any index from 0 up, including one past the last step.
            get { return OverStepIndex >= 0; }
        }

        public StepBase InitialStep
        {
            get
            {
                // InitialStep and FinalStep are null while Steps is null or empty; with one step
                // both return that same step.
                if (Steps != null && Steps.Count > 0)
                {
                    return Steps[0];
                }
                else
                {
                    return null;
                }
            }
        }

        public StepBase FinalStep
        {
            get
            {
                if (Steps != null && Steps.Count > 0)
                {
                    return Steps[Steps.Count - 1];
                }
                else
                {
                    return null;
                }
            }
        }

        private DentalTreatmentStep doctorFinalStep;

        public DentalTreatmentStep DoctorFinalStep
        {
            // Built on first read from FinalStep through the DentalTreatmentStep copy constructor
            // and cached. It stays the same object when Steps later change, until the setter
            // replaces it. While there are no steps it returns null without caching, so a later
            // read tries again.
            get { return doctorFinalStep ?? (FinalStep == null ? null : (doctorFinalStep = new DentalTreatmentStep(FinalStep))); }
            set
            {
                if (doctorFinalStep != value)
                {
                    doctorFinalStep = value;
                    OnPropertyChanged("DoctorFinalStep");
                }
            }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private string notes;

        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    OnPropertyChanged("Notes");
                }
            }
        }

        private string patientId;

        public string PatientId
        {
            get { return patientId; }
            set
            {
                if (patientId != value)
                {
                    patientId = value;
                    OnPropertyChanged("PatientId");
                }
            }
        }

        /// <summary>
        /// Starts as UnknownPersonName rather than null, so WriteXml writes a PatientName attribute
        /// even when no name was given.
        /// </summary>
        private StructuredPersonName patientName = StructuredPersonName.UnknownPersonName;

        public StructuredPersonName PatientName
        {
            get { return patientName; }
            set
            {
                if (patientName != value)
                {
                    patientName = value;
                    OnPropertyChanged("PatientName");
                }
            }
        }

        private DateTime? beginDate;

        public DateTime? BeginDate
        {
            get { return beginDate; }
            set
            {
                if (beginDate != value)
                {
                    beginDate = value;
                    OnPropertyChanged("BeginDate");
                }
            }
        }

        private DateTime? endDate;

        public DateTime? EndDate
        {
            get { return endDate; }
            set
            {
                if (endDate != value)
                {
                    endDate = value;
                    OnPropertyChanged("EndDate");
                }
            }
        }

        private bool isTeen;

        public bool IsTeen
        {
            get { return isTeen; }
            set
            {
                if (isTeen != value)
                {
                    isTeen = value;
                    OnPropertyChanged("IsTeen");
                }
            }
        }

        private bool isOver;

        public bool IsOver
        {
            get { return isOver; }
            set
            {
                if (isOver != value)
                {
                    isOver = value;
                    OnPropertyChanged("IsOver");
                }
            }
        }

        public MeasurePoints MeasureDataPoints
        {
            get { return measureDataPoints; }
            set
            {
                if (measureDataPoints != value)
                {
                    measureDataPoints = value;
                    OnPropertyChanged("MeasureDataPoints");
                }
            }
        }

        /// <summary>
        /// Private auto-property backing the public MeasureDataPoints, which adds the equality
        /// guard and the notification.
        /// </summary>
        private MeasurePoints measureDataPoints { get; set; }

        #endregion

        #region IXmlSerializable 鎴愬憳

        /// <summary>
        /// XmlSerializer takes null here for IXmlSerializable types that supply no schema of their
        /// own.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return (null);
        }

        /// <summary>
        /// Reads the plan's attributes, then its DentalRecord, Denture and MeasureDataPoints
        /// children from an XElement. It reads no Steps or DoctorFinalStep and takes no Revert
        /// snapshot. isNewSurface is passed on to Dent.ReadXml, and a null element leaves the plan
        /// as it is.
        /// </summary>
        public void ReadXml(XElement element, bool isNewSurface = false)
        {
            if (element == null)
            {
                return;
            }
            // Each attribute is applied only when present, so reading into an existing plan keeps
            // its values for attributes the element lacks.
            if (element.HasAttributes)
            {


                XAttribute att = element.Attribute("Id");
                if (att != null)
                {
                    Id = att.Value;
                }

                att = element.Attribute("Name");
                if (att != null)
                {
                    Name = att.Value;
                }

                att = element.Attribute("Notes");
                if (att != null)
                {
                    Notes = att.Value;
                }

                att = element.Attribute("PatientId");
                if (att != null)
                {
                    PatientId = att.Value;
                }

                att = element.Attribute("PatientName");
                if (att != null)
                {
                    // The value is 'first|last' as WriteXml joins it, so 'A|B' gives first name
                    // 'A' and last name 'B'. With no '|', or one at index 0 as in '|B', the whole
                    // value goes to the one-argument constructor.
                    int sIndex = att.Value.IndexOf('|');
                    PatientName = sIndex > 0 ? new StructuredPersonName(att.Value.Substring(0, sIndex), att.Value.Substring(sIndex + 1)) : new StructuredPersonName(att.Value);
                }

                att = element.Attribute("OverStepIndex");
                if (att != null)
                {
                    // Int32.Parse throws FormatException on a non-numeric value. The setter runs
                    // its IsOver loop over whatever steps the plan already holds at this point.
                    OverStepIndex = Int32.Parse(att.Value);
                }

                att = element.Attribute("BeginDate");
                if (att != null)
                {
                    // DateTime.Parse uses the current culture and throws FormatException on a
                    // value it can't parse.
                    BeginDate = DateTime.Parse(att.Value);
                }

                att = element.Attribute("EndDate");
                if (att != null)
                {
                    EndDate = DateTime.Parse(att.Value);
                }

                att = element.Attribute("IsTeen");
                if (att != null)
                {
                    // bool.Parse accepts 'True' or 'False' in any letter case, matching the
                    // bool.ToString output WriteXml writes.
                    IsTeen = bool.Parse(att.Value);
                }

                att = element.Attribute("IsOver");
                if (att != null)
                {
                    IsOver = bool.Parse(att.Value);
                }

            }
            if (element.HasElements)
            {
                if (Record == null)
                {
                    Record = new DentalRecord();
                }
                XElement temp = element.Element("DentalRecord");
                if (temp != null)
                {
                    // A DentalRecord element with no attributes is skipped and the current record
                    // kept; otherwise it is read into the existing Record object rather than
                    // replacing it.
                    if (temp.HasAttributes)
                    {
                        Record.ReadXml(temp);
                    }
                }

                temp = element.Element("Denture");
                if (temp != null)
                {
                    if (temp.HasElements)
                    {
                        XElement dentTemp = temp.Element("Dent");
                        if (dentTemp != null)
                        {
                            if (Denture == null)
                            {
                                Denture = new Dent();
                            }
                            // Read into the existing Denture when one is set, otherwise into a new
                            // Dent.
                            Denture.ReadXml(dentTemp, isNewSurface);
                        }
                    }
                }

                temp = element.Element("MeasureDataPoints");
                // Called whenever the plan element has children, before checking whether a
                // MeasureDataPoints child is present.
                MeasurePoints.ResetData();
                if (temp != null)
                {
                    if (null == MeasureDataPoints)
                    {
                        MeasureDataPoints = new MeasurePoints();
                    }
                    if (temp.HasElements)
                    {
                        XElement pointTemp = temp.Element("MeasurePoints");
                        if (pointTemp != null)
                        {
                            // Only the inner MeasurePoints element is passed on, and it is read
                            // into the existing MeasureDataPoints object.
                            MeasureDataPoints.ReadXml(pointTemp);
                        }
                    }
                }
            }
        }

        public void ReadXml(XmlReader reader)
        {

            // Nothing is read, and the reader is not moved, unless it sits on an element named by
            // GetXmlRoot for DentalPlan. Children are matched in the fixed order WriteXml writes
            // them: DentalRecord, Denture, Steps, DoctorFinalStep, MeasureDataPoints. Each may be
            // absent, but one out of that order is not matched, and the closing ReadEndElement
            // throws on it.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(DentalPlan)))
            {
                string att = null;


                att = reader["Id"];
                if (att != null)
                {
                    Id = att;
                }

                att = reader["Name"];
                if (att != null)
                {
                    Name = att;
                }

                att = reader["Notes"];
                if (att != null)
                {
                    Notes = att;
                }

                att = reader["PatientId"];
                if (att != null)
                {
                    PatientId = att;
                }

                att = reader["PatientName"];
                if (att != null)
                {
                    int sIndex = att.IndexOf('|');
                    PatientName = sIndex > 0 ? new StructuredPersonName(att.Substring(0, sIndex), att.Substring(sIndex + 1)) : new StructuredPersonName(att);
                }

                att = reader["OverStepIndex"];
                if (att != null)
                {
                    OverStepIndex = Int32.Parse(att);
                }

                att = reader["BeginDate"];
                if (att != null)
                {
                    BeginDate = DateTime.Parse(att);
                }

                att = reader["EndDate"];
                if (att != null)
                {
                    EndDate = DateTime.Parse(att);
                }

                att = reader["IsTeen"];
                if (att != null)
                {
                    IsTeen = bool.Parse(att);
                }

                att = reader["IsOver"];
                if (att != null)
                {
                    IsOver = bool.Parse(att);
                }
                // An empty plan element has no children, so Read just steps past it; no Revert
                // snapshot is taken on this path.
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                }
                else
                {
                    // Moves inside the plan element; MoveToContent before each check below skips
                    // whitespace between children.
                    reader.ReadStartElement();


                    if (reader.MoveToContent() == XmlNodeType.Element &&
                        reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(DentalRecord)))
                    {
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(DentalRecord));
                        // WriteXml serializes the record straight into the plan element with no
                        // wrapper, so it is deserialized directly, and the result replaces Record.
                        this.Record = (DentalRecord)serializer.Deserialize(reader);
                    }
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Denture")
                    {
                        if (reader.IsEmptyElement)
                            reader.Read();
                        else
                        {
                            // Denture is a wrapper element around the serialized Dent, so the
                            // wrapper's start and end tags are consumed around the deserialize.
                            reader.ReadStartElement();
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(Dent));
                            this.Denture = (Dent)serializer.Deserialize(reader);
                            reader.ReadEndElement();
                        }

                    }
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Steps")
                    {
                        if (reader.IsEmptyElement)
                            reader.Read();
                        else
                        {
                            reader.ReadStartElement();
                            // One serializer per step type, built once for the whole loop; each
                            // element's name decides which one reads it.
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(DentalTreatmentStep));
                            XmlSerializer serializerInsert =
                                new XmlSerializer(typeof(InsertCompareStep));
                            string insertRoot = cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(InsertCompareStep));
                            // DentalTreatmentStep and InsertCompareStep elements are read, as
                            // WriteXml writes them; the loop stops at the first other element,
                            // which ReadEndElement then fails on. Steps are appended to any
                            // already present.
                            while (reader.MoveToContent() == XmlNodeType.Element && (reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(DentalTreatmentStep)) || reader.LocalName == insertRoot))
                            {
                                StepBase subTemp = reader.LocalName == insertRoot ? (StepBase)serializerInsert.Deserialize(reader) : (StepBase)serializer.Deserialize(reader);
                                // Adding raises CollectionChanged, which hooks DentModified on
                                // each DentalTreatmentStep read here.
                                this.Steps.Add(subTemp);
                            }
                            reader.ReadEndElement();
                        }
                    }
                    // The steps as read, for Revert.
                    KeepSteps();
                    // Setting DoctorFinalStep from the XML fills the cache, so the getter won't
                    // build a default from FinalStep.
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "DoctorFinalStep")
                    {
                        if (reader.IsEmptyElement)
                            reader.Read();
                        else
                        {
                            XmlSerializer serializer =
                                         new XmlSerializer(typeof(DentalTreatmentStep));
                            reader.ReadStartElement();
                            this.DoctorFinalStep = (DentalTreatmentStep)serializer.Deserialize(reader);
                            reader.ReadEndElement();
                        }
                    }

                    if (reader.MoveToContent() == XmlNodeType.Element &&
                        reader.LocalName == "MeasureDataPoints")
                    {
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(MeasurePoints));

                        // Read like Denture: a wrapper element around a serialized MeasurePoints,
                        // whose result becomes MeasureDataPoints.
                        reader.ReadStartElement();


                        if (null == MeasureDataPoints)
                        {
                            MeasureDataPoints = new MeasurePoints();
                        }
                        MeasureDataPoints = (MeasurePoints)serializer.Deserialize(reader);
                        reader.ReadEndElement();
                    }

                    // Consumes the plan's end tag, leaving the reader on the node after the plan,
                    // as XmlSerializer expects when ReadXml returns.
                    reader.ReadEndElement();
                }
            }
        }


        /// <summary>
        /// Writes onto the element XmlSerializer has already started. All attributes come first
        /// because XmlWriter accepts no attribute once child content has been written.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (Id != null)
            {
                writer.WriteAttributeString("Id", Id);
            }
            if (Name != null)
            {
                writer.WriteAttributeString("Name", Name);
            }
            if (Notes != null)
            {
                writer.WriteAttributeString("Notes", Notes);
            }
            if (PatientId != null)
            {
                writer.WriteAttributeString("PatientId", PatientId);
            }
            // With first name 'A' and last name 'B' the attribute is 'A|B'; a null LastName writes
            // the first name alone.
            if (PatientName != null)
            {
                string sWriteName = PatientName.FirstName;
                if (PatientName.LastName != null)
                    sWriteName += ("|" + PatientName.LastName);
                writer.WriteAttributeString("PatientName", sWriteName);
            }
            // Leaving out -1 works because a new plan already starts at -1 when the XML is read
            // back.
            if (OverStepIndex != -1)
            {
                writer.WriteAttributeString("OverStepIndex", OverStepIndex.ToString());
            }
            
            if (BeginDate.HasValue)
            {
                writer.WriteAttributeString("BeginDate", BeginDate.Value.ToStandardDateString());
            }
            if (EndDate.HasValue)
            {
                writer.WriteAttributeString("EndDate", EndDate.Value.ToStandardDateString());
            }
            // IsTeen and IsOver are written only when true; an absent attribute leaves the field
            // at false on a new plan.
            if (IsTeen)
            {
                writer.WriteAttributeString("IsTeen", IsTeen.ToString());
            }

            if (IsOver)
            {
                writer.WriteAttributeString("IsOver", IsOver.ToString());
            }

            // Always true, as the getter creates a record when none is set.
            if (Record != null)
            {
                XmlSerializer serializer =
                    new XmlSerializer(typeof(DentalRecord));
                serializer.Serialize(writer, Record);
            }
            if (Denture != null)
            {
                writer.WriteStartElement("Denture");
                XmlSerializer serializer =
                    new XmlSerializer(typeof(Dent));
                serializer.Serialize(writer, Denture);
                writer.WriteEndElement();
            }
            // No Steps element is written when there are no steps. DentalTreatmentStep and
            // InsertCompareStep items are each written with their own serializer, so ReadXml can
            // tell them apart by element name. A step of any other StepBase type is not written.
            if (Steps != null && Steps.Count > 0)
            {
                XmlSerializer serializer =
                    new XmlSerializer(typeof(DentalTreatmentStep));

                XmlSerializer serializerInsert =
               new XmlSerializer(typeof(InsertCompareStep));
                writer.WriteStartElement("Steps");
                foreach (StepBase item in Steps)
                {
                    if (item is DentalTreatmentStep)
                    {
                        serializer.Serialize(writer, item as DentalTreatmentStep);
                    }
                    if (item is InsertCompareStep)
                    {
                        serializerInsert.Serialize(writer, item as InsertCompareStep);
                    }
                }
                writer.WriteEndElement();
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(DentalTreatmentStep));
            // The getter builds a DoctorFinalStep from FinalStep when none is set, so a plan with
            // at least one step always writes this element.
            if (DoctorFinalStep != null)
            {
                writer.WriteStartElement("DoctorFinalStep");
                xmlSerializer.Serialize(writer, DoctorFinalStep);
                writer.WriteEndElement();
            }

            if (MeasureDataPoints != null)
            {
                writer.WriteStartElement("MeasureDataPoints");
                XmlSerializer measurePointSerialzier =
                    new XmlSerializer(typeof(MeasurePoints));
                measurePointSerialzier.Serialize(writer, MeasureDataPoints);
                writer.WriteEndElement();
            }
        }

        #endregion

        #region Constructor

        public DentalPlan()
        {
            // Hooks DentModified on DentalTreatmentSteps later added to the initial Steps
            // collection, so they raise Changed.
            Steps.CollectionChanged += Steps_CollectionChanged;
        }

        public DentalPlan(string id) : this()
        {
            // Set through the property, so this also raises PropertyChanged for Id.
            this.Id = id;
        }
        #endregion

        #region Convert Functions

        public OrderType ConvertServerDataToLocal(int serverData)
        {
            // Code 0 gives NormalAligner and 1 gives AdditionalAligner; any other code, such as 2
            // or -1, falls back to NormalAligner.
            switch (serverData)
            {
                case 0:
                    return OrderType.NormalAligner;
                case 1:
                    return OrderType.AdditionalAligner;
                default:
                    return OrderType.NormalAligner;
            }
        }
        #endregion

        #region Events

        void Steps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed steps are unhooked before added ones are hooked, so a Replace that puts back
            // the same step leaves it subscribed once.
            if (e.OldItems != null)
            {
                // Only DentalTreatmentStep raises DentModified; other steps, such as an
                // InsertCompareStep, are skipped.
                foreach (DentalTreatmentStep step in e.OldItems.OfType<DentalTreatmentStep>())
                {
                    step.DentModified -= DentalPlan_DentModified;
                }
            }
            if (e.NewItems != null)
            {
                foreach (DentalTreatmentStep step in e.NewItems.OfType<DentalTreatmentStep>())
                {
                    step.DentModified += DentalPlan_DentModified;
                }
            }
        }

        void DentalPlan_DentModified(object sender, DentModifiedEventArgs args)
        {
            // Forwards a step's dent change as the plan's Changed event; the sender and args from
            // the step are not passed on.
            OnChanged();
        }

        protected void OnChanged()
        {
            if (this.Changed != null)
            {
                this.Changed(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the IPRs in effect at stepIndex by replaying steps 0 to stepIndex in order. Each
        /// step's AddedIPRs are appended, then every IPR whose Id is in its RemovedIPRIds is
        /// dropped. For example, if step 0 adds A and B and step 1 removes A's Id and adds C, index
        /// 1 gives B and C.
        /// </summary>
        public IList<IPR> GetStepIPRs(int stepIndex)
        {
            if (Steps != null)
            {
                // The index must be in 0 to Count-1, so with no steps every index throws; a null
                // Steps returns null instead of throwing.
                if (stepIndex < 0 || stepIndex > Steps.Count - 1)
                {
                    throw new Exception("'stepIndex' out of range!");
                }
                List<IPR> stepIPRs = new List<IPR>();
                for (int i = 0; i <= stepIndex; i++)
                {
                    if (Steps[i].AddedIPRs != null)
                    {
                        // Adds run before removes within a step, so a step that both adds and
                        // removes an Id ends without it. RemoveAll also drops every IPR sharing a
                        // removed Id, duplicates included.
                        stepIPRs.AddRange(Steps[i].AddedIPRs);
                    }
                    if (Steps[i].RemovedIPRIds != null)
                    {
                        stepIPRs.RemoveAll(a => Steps[i].RemovedIPRIds.Contains(a.Id));
                    }
                }
                return stepIPRs;
            }
            return null;
        }

        public IList<IPR> GetStepIPRs(StepBase step)
        {
            // A step not found in Steps gives index -1, which throws the range exception.
            int stepIndex = Steps.IndexOf(step);
            return GetStepIPRs(stepIndex);
        }

        public override string ToString()
        {
            // Falls back to 'Unititled' and 'NotModeled'; a plan with no name and no BeginDate
            // shows 'Unititled, NotModeled'.
            return string.Format("{0}, {1}", Name ?? "Unititled", BeginDate.HasValue ? BeginDate.Value.ToStandardDateString() : "NotModeled");
        }

        #endregion

       
    }
}
