/*
 * Model type derived from CuttingBase that adds no state: its XML read and write overrides only
 * forward to the base class, and Clone narrows the base copy.
 */
using System;
using System.Xml;

namespace cyleLio.Core.Model
{
    [Serializable]
    public class Button : CuttingBase
    {
        #region Teen Override Property

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
        }

        #endregion

        #region Teen Constructor

        /// <summary>
        /// 构造一个形体
        /// </summary>
        public Button()
        {
        }

        #endregion

        #region Interface Method

        /// <summary>
        /// Block Clone
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The cast requires base.Clone to return a Button; if it returns any other type, this
            // throws InvalidCastException.
            return (Button)base.Clone();
        }

        #endregion
    }
}
