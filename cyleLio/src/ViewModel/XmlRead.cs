/*
 * Loads a case file whole with XElement.Load and turns it into model objects. The plan and the
 * attachment tables parse themselves from an element through their own ReadXml. Steps go through
 * XmlSerializer, with the type picked by element name. No method keeps state between calls or
 * catches anything, so load and parse errors reach the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using cyleLio.Core.Model;
using XmlRoot = cymeTo.SkullMeasurements.Common.Helper;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 病例文件（.ifeb/.xml）的读取：牙列计划、方案步骤、附件表
    /// </summary>
    public static class XmlRead
    {
        /// <summary>
        /// 读牙列计划；isNewSurface 为真时按新牙面读牙（EndTeeth.ifeb）
        /// </summary>
        public static DentalPlan GetDentalPlan(string path, bool isNewSurface)
        {
            XElement root = XElement.Load(path);
            var plan = new DentalPlan();
            // isNewSurface is passed on unchanged; this method does nothing else with it.
            plan.ReadXml(root, isNewSurface);
            return plan;
        }

        /// <summary>
        /// 读方案文件里的步骤（治疗步骤与插入对比步骤，按文件中的顺序）
        /// </summary>
        public static List<StepBase> GetSolutionSteps(string path)
        {
            XElement root = XElement.Load(path);
            // Elements are matched by LocalName against the names GetXmlRoot gives for the two
            // step types, so a prefix or namespace on an element does not affect which elements
            // are picked.
            string stepRoot = XmlRoot.GetXmlRoot(typeof(DentalTreatmentStep));
            string insertRoot = XmlRoot.GetXmlRoot(typeof(InsertCompareStep));
            var stepSerializer = new XmlSerializer(typeof(DentalTreatmentStep));
            var insertSerializer = new XmlSerializer(typeof(InsertCompareStep));

            IEnumerable<XElement> candidates;
            // A file whose root is itself one step gives a one-item list.
            if (root.Name.LocalName == stepRoot || root.Name.LocalName == insertRoot)
                candidates = new[] { root };
            else
                candidates = (root.Element("Steps") ?? root).Elements();

            var steps = new List<StepBase>();
            foreach (var element in candidates)
            {
                string name = element.Name.LocalName;
                // Elements with other names are skipped instead of failing the read, and the list
                // keeps document order.
                if (name != stepRoot && name != insertRoot)
                    continue;
                using (var reader = element.CreateReader())
                {
                    // If both step types ever reported the same root name, InsertCompareStep would
                    // win here.
                    var serializer = name == insertRoot ? insertSerializer : stepSerializer;
                    steps.Add((StepBase)serializer.Deserialize(reader));
                }
            }
            return steps;
        }

        /// <summary>
        /// 读牙齿附件表（每颗牙一个 ToothAttachmentTable 元素）
        /// </summary>
        public static List<ToothAttachmentTable> GetToothAttachtTables(string path)
        {
            XElement root = XElement.Load(path);
            // Descendants searches at every depth, so tables under any wrapper are found; a file
            // with none gives an empty list, not an error.
            IEnumerable<XElement> elements = root.Name.LocalName == "ToothAttachmentTable"
                ? new[] { root }
                : root.Descendants("ToothAttachmentTable");
            var tables = new List<ToothAttachmentTable>();
            foreach (var element in elements)
            {
                var table = new ToothAttachmentTable();
                table.ReadXml(element);
                tables.Add(table);
            }
            return tables;
        }
    }
}
