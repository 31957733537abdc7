/*
 * Extends the appurtenance model with four identifying strings (id, model, manufacture and kit
 * model), stored as extra XML attributes next to the base frame attributes. Both methods run the
 * base version first, so one element carries the base attributes followed by these. Number is held
 * in memory only; neither XML method reads or writes it.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;
using cymeTo.Core.Helpers;

namespace cyleLio.Core.Model
{
    public class Bracket:AppurtenanceModelBase
    {
        public string BracketId { get; set; }

        public string Model { get; set; }

        public string Manufacture { get; set; }

        public string KitModel { get; set; }
        
        /// <summary>
        /// 当前托槽编号
        /// </summary>
        public string Number { get; set; }


        public override void ReadXml(XElement element)
        {
            // The base method also returns on null, so a null element leaves the object unchanged
            // before the check below is reached.
            base.ReadXml(element);
            if (element == null)
            {
                return;
            }
            if (element.HasAttributes)
            {
                var atribute = element.Attribute("BracketId");
                if (atribute != null)
                {
                    this.BracketId = atribute.Value;
                }

                atribute = element.Attribute("Manufacture");
                if (atribute != null)
                {
                    this.Manufacture = atribute.Value;
                }

                atribute = element.Attribute("KitModel");
                if (atribute != null)
                {
                    this.KitModel = atribute.Value;
                }

                atribute = element.Attribute("Model");
                if (atribute != null)
                {
                    this.Model = atribute.Value;
                }
            }
            if (element.HasElements)
            {

            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            // Each string is written only when it is non-null. On reading, an absent attribute
            // leaves the property as it was.
            if (this.BracketId != null)
            {
                writer.WriteAttributeString("BracketId", this.BracketId);
            }
            if (this.Manufacture != null)
            {
                writer.WriteAttributeString("Manufacture", this.Manufacture);
            }

            if (this.KitModel != null)
            {
                writer.WriteAttributeString("KitModel", this.KitModel);
            }

            if (this.Model != null)
            {
                writer.WriteAttributeString("Model", this.Model);
            }
        }
    }
}
