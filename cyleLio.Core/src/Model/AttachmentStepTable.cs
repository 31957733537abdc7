/*
 * Pairs one attachment with a set of steps, kept both as a list of 1-based step numbers and as an
 * array of per-step selected flags. ReadXml lets the Attachment read the same element it is given,
 * copies the attachment's name, then reads the step numbers from a StepIndex child whose Step
 * attribute holds a comma-separated list. WriteXml writes the attachment's output first and then
 * that child. Only the step numbers are persisted; BoolToIntArray and IntToBoolArray convert
 * between the numbers and the flag array. Property setters call OnPropertyChanged from the
 * ModelBase base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using cymeTo.Core.Helpers;

namespace cyleLio.Core.Model
{
    [Serializable()]
    public class AttachmentStepTable : ModelBase, IXmlSerializable
    {
        private Attachment attachment;

        /// <summary>
        /// 附件名称
        /// </summary>
        private string attachmentName;

        /// <summary>
        /// 步骤序列号
        /// </summary>
        private int[] stepIndex;

        /// <summary>
        /// 每步是否选择
        /// </summary>
        private bool[] isStepSelected;

        /// <summary>
        /// Copies the attachment through its own DeepClone and copies both arrays element by
        /// element, so the clone shares no array with the source. Any exception breaks into an
        /// attached debugger and is then rethrown.
        /// </summary>
        public object DeepClone()
        {
            try
            {
                var retData = new AttachmentStepTable();
                retData.Attachment = this.attachment.DeepClone() as Attachment;

                int[] retStepIndex = new int[stepIndex.Length];
                stepIndex.CopyTo(retStepIndex, 0);
                retData.StepIndex = retStepIndex;

                bool[] retIsStepSelect = new bool[IsStepSelected.Length];
                IsStepSelected.CopyTo(retIsStepSelect, 0);
                retData.IsStepSelected = retIsStepSelect;

                return retData;
            }
            catch (Exception err)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw err;
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
        }

        public void ReadXml(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // The attachment and this table are read from one element, so whatever Attachment
            // reads sits beside the StepIndex child.
            attachment = new Attachment();
            attachment.ReadXml(element);

            if (attachment != null)
            {
                attachmentName = attachment.Name;
            }

            if (element.HasElements)
            {
                // Without a StepIndex child that carries a Step attribute, stepIndex keeps its
                // previous value.
                var elements = element.Element("StepIndex");
                if (elements != null && elements.HasAttributes)
                {
                    var atribute = elements.Attribute("Step");
                    if (atribute != null)
                    {
                        stepIndex = StringToIntArray(atribute.Value);
                    }
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (attachment != null)
            {
                attachment.WriteXml(writer);
            }
            // A null or empty step list writes no StepIndex child, so reading the output back
            // leaves stepIndex unchanged.
            if (stepIndex != null && stepIndex.Length > 0)
            {
                writer.WriteStartElement("StepIndex");
                writer.WriteAttributeString("Step", IntToStringArray(this.StepIndex));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// 附件定义信息
        /// </summary>
        public Attachment Attachment
        {
            get
            {
                return attachment;
            }
            set
            {
                if (attachment != value)
                {
                    attachment = value;
                    OnPropertyChanged("Attachment");
                }
            }
        }

        /// <summary>
        /// 附件名称
        /// </summary>
        public string AttachmentName
        {
            get
            {
                return attachmentName;
            }
            set
            {
                if (attachmentName != value)
                {
                    attachmentName = value;
                    OnPropertyChanged("AttachmentName");
                }
            }
        }

        /// <summary>
        /// 步骤序列号
        /// </summary>
        public int[] StepIndex
        {
            get
            {
                return stepIndex;
            }
            set
            {
                // The comparison is by reference, so editing an existing array in place raises no
                // notification; assign a new array to get one.
                if (stepIndex != value)
                {
                    stepIndex = value;
                    OnPropertyChanged("StepIndex");
                }
            }
        }

        /// <summary>
        /// 每步是否选择
        /// </summary>
        public bool[] IsStepSelected
        {
            get
            {
                return isStepSelected;
            }
            set
            {
                if (isStepSelected != value)
                {
                    isStepSelected = value;
                    OnPropertyChanged("IsStepSelected");
                }
            }
        }

        /// <summary>
        /// 将Bool数组转换为int数组.显示为序列号的格式
        /// </summary>
        public int[] BoolToIntArray(bool[] source)
        {
            // Example: {false, true, true} gives {2, 3}, since each true position becomes its
            // 1-based step number. Null or empty input gives an empty array.
            List<int> retData = new List<int>();
            if (source != null && source.Length > 0)
            {
                for (int i = 0; i < source.Length; i++)
                {
                    if (source[i])
                    {
                        retData.Add(i + 1);
                    }
                }
            }
            return retData.ToArray();
        }

        /// <summary>
        /// int数组转换为bool数组
        /// </summary>
        public bool[] IntToBoolArray(int[] source,int stepLength)
        {
            // Inverse of BoolToIntArray: {2, 3} with stepLength 4 gives {false, true, true,
            // false}. Every number must lie between 1 and stepLength; any other value indexes
            // outside the array and throws.
            bool[] result = new bool[stepLength];
            if (source != null && source.Length > 0)
            {
                source.ToList().ForEach(item => { result[item - 1] = true; });
            }
            return result;
        }

        /// <summary>
        /// 将逗号分隔的字符串转换为Int数组
        /// </summary>
        private int[] StringToIntArray(string source)
        {
            int[] retData =new int[0];
            // Split always yields at least one piece, so an empty string becomes one empty piece
            // that int.Parse rejects. Example: "1,3,4" gives {1, 3, 4}.
            var temp= source.Split(',');
            if (temp.Length > 0)
            {
                retData = new int[temp.Length];
                for (int i = 0; i < temp.Length; i++)
                {
                    retData[i] = int.Parse(temp[i]);
                }
            }
            return retData;
        }

        /// <summary>
        /// 将int数组转换为逗号分隔的字符串
        /// </summary>
        private string IntToStringArray(int[] source)
        {
            string ret = null;
            for (int i = 0; i < source.Length; i++)
            {
                // Appends a comma after every number except the last, so {1, 3, 4} gives "1,3,4".
                // An empty array leaves the result null.
                ret += ((i==source.Length-1)?(source[i].ToString()):(source[i].ToString()+","));
            }
            return ret;
        }
    }
}
