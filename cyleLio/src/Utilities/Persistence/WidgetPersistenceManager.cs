using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using cyleLio.Core.Model;
using cymeTo.Core.Extensions;
using cymeTo.Core.Helpers;

namespace cyleLio.Utilities.Persistence
{
    /// <summary>
    /// Maps a widget type to the folder and file-name pattern of its 3D model files.
    /// </summary>
    public class WidgetPersistenceManager
    {
        /// <summary>
        /// Коллекция с указанием пути и формата виджета в соответствии с его типом
        /// </summary>
        public Dictionary<string, LocationInfo> Locations { get; private set; } = new Dictionary<string, LocationInfo>();

        /// <summary>
        /// Load info from XmlNode LocationsNode of ApplicationDataNode
        /// <Location Type="Incisor" Path="..\..\..\Data\Mini\Meshes\Incisors" Format="W0080-11-4R5_{0}{1}.stl" />
        /// </summary>
        public WidgetPersistenceManager(XmlNode xnLocations)
        {
            Locations = new Dictionary<string, LocationInfo>();

            // Keyed by the Type attribute, the widget type GetWidget looks up; a repeated Type
            // throws on a duplicate key.
            foreach (XmlNode xnLocation in xnLocations.SelectNodes("Location"))
                Locations.Add(xnLocation.GetAttribute("Type"), new LocationInfo(xnLocation.GetAttribute("Path"), xnLocation.GetAttribute("Format")));
        }

        /// <summary>
        /// Загрузка Сущностей по файлу с 3D моделью
        /// </summary>
        /// <param name="fileName">Путь до файла с 3D моделью</param>
        public Entity[] LoadEntities(string fileName)
        {
            ReadFileAsynch fra;

            // Chosen by extension, case-insensitively; unsupported extensions return null rather
            // than throw.
            if (fileName.ToLower().EndsWith(".iges"))
                fra = new ReadIGES(fileName, false);
            else if (fileName.ToLower().EndsWith(".step"))
                fra = new ReadSTEP(fileName, false);
            else if (fileName.ToLower().EndsWith(".asc"))
                fra = new ReadASC(fileName);
            else if (fileName.ToLower().EndsWith(".obj"))
                fra = new ReadOBJ(fileName);
            else if (fileName.ToLower().EndsWith(".stl"))
                fra = new ReadSTL(fileName);
            else
                return null;

            // DoWork runs the reader synchronously; Entities is only filled after it completes.
            fra.DoWork();
            return fra.Entities;
        }

        public Entity[] GetWidget(WidgetInfo widget)
        {
            if (Locations != null && Locations.ContainsKey(widget.Type))
            {
                // Format receives {0} = Id and {1} = "_d" for lower or "_u" for upper; with Format
                // "W0080-11-4R5_{0}{1}.stl", Id 3 and lower jaw gives "W0080-11-4R5_3_d.stl".
                var path = Path.Combine(Locations[widget.Type].Path,
                    string.Format(Locations[widget.Type].Format, widget.Id, widget.IsLower ? "_d" : "_u"));

                return LoadEntities(path);
            }

            // Reached when the type has no registered location.
            throw new Exception(ExceptionInfoHelper.GetExceptionInfo("Widget isn't registered in WidgetPersistenceManager. Check widget model"));
        }

        /// <summary>
        /// Helper class, contains Path to 3D Model and Format of the Filename depending on a specific Type of 3D Model
        /// </summary>
        public class LocationInfo
        {
            public string Path { get; set; }
            public string Format { get; set; }

            /// <summary>
            /// Helper class, contains Path to 3D Model and Format of the Filename depending on a specific Type of 3D Model
            /// </summary>
            public LocationInfo(string path, string format)
            {
                Path = path;
                Format = format;
            }
        }
    }
}
