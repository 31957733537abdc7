/*
 * Abstract base shared by attachments. It adds SelectedEnhance, which wraps the inherited Selected
 * flag and raises SelectedStatusChanged on a real change, while its XML hooks and Clone only defer
 * to DentalObjectBase.
 */
using System;
using devDept.Geometry;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// 牵引附件基类
    /// </summary>
    [Serializable]
    public abstract class AttachmentBase : DentalObjectBase
    {
        #region 重载虚方法
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
        }
        #endregion

        #region 方法和事件

        /// <summary>
        /// Set selection through this rather than Selected when listeners must hear about it;
        /// assigning the current value raises nothing.
        /// </summary>
        public bool SelectedEnhance
        {
            get { return Selected; }
            set
            {
                if (Selected != value)
                {
                    Selected = value;

                    OnSelectedStatusChanged();
                }
            }
        }

        #region SelectedStatusChanged事件
        public event SelectedStatusChangedEventHandler SelectedStatusChanged;

        public void OnSelectedStatusChanged()
        {
            if (SelectedStatusChanged != null)
                SelectedStatusChanged(this, new EventArgs());
        }
        #endregion
        #endregion

        /// <summary>
        /// Only narrows the base clone's type.
        /// </summary>
        public override object Clone()
        {
            return (AttachmentBase)base.Clone();
        }

    }
}
