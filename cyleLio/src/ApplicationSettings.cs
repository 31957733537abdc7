/*
 * Holds the application's user settings in memory and moves them to and from Settings.xml in the
 * program's base directory. LoadSettings parses the file into an XmlDocument, keeps that document,
 * and builds CultureInfo, FontSize, Display, Movie, Performance and RecentPlans from its root
 * attributes and sections. SaveSettings writes those values back into the same kept document and
 * saves it over the file, so LoadSettings must run before SaveSettings. The outer class and its
 * three nested info classes raise PropertyChanged when a property value changes, so bound views
 * can follow edits. AddRecentPlan keeps the recent plans list newest first and capped at four
 * entries.
 */
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;

using cymeTo.Core.Extensions;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Media;
using devDept.Eyeshot;

namespace cyleLio
{
    public class ApplicationSettings : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; the string must match the property's name
        /// exactly, or listeners bound to that property will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if( PropertyChanged != null )
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
        }

        #endregion

        #region Fields

        /// <summary>
        /// Resolved once against the application's base directory; LoadSettings reads this file and
        /// SaveSettings overwrites the same file.
        /// </summary>
        private readonly string _settingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml");

        /// <summary>
        /// The parsed file, kept between calls: SaveSettings edits this tree in place, so elements
        /// and attributes that it does not manage survive a save unchanged.
        /// </summary>
        private XmlDocument _settingsDocument;
        private CultureInfo _cultureInfo;
        private FontSizeMode _fontSizeMode;
        private DisplayInfo _display;
        private MovieInfo _movie;
        private PerformanceInfo _performance;
        /// <summary>
        /// Readonly and exposed without a setter, so views bound to it keep one collection
        /// instance; LoadSettings and AddRecentPlan change it only through Clear, Add, Insert and
        /// Remove, each of which raises CollectionChanged.
        /// </summary>
        private readonly ObservableCollection<DentalPlanInfo> _recentPlans;

        #endregion

        #region Properties

        /// <summary>
        /// Like every setter in this file, it compares the old and new values and raises
        /// PropertyChanged only when they differ, so assigning an equal value is silent.
        /// </summary>
        public XmlDocument SettingsDocument
        {
            get { return _settingsDocument; }
            set
            {
                if( _settingsDocument != value )
                {
                    _settingsDocument = value;

                    OnPropertyChanged( "SettingsDocument" );
                }
            }
        }

        /// <summary>
        /// Assigning a culture only stores it and notifies; nothing in this file applies it to
        /// threads or resources.
        /// </summary>
        public CultureInfo CultureInfo
        {
            get { return _cultureInfo; }
            set
            {
                if( _cultureInfo != value )
                {
                    _cultureInfo = value;

                    OnPropertyChanged( "CultureInfo" );
                }
            }
        }

        public FontSizeMode FontSize
        {
            get { return _fontSizeMode; }
            set
            {
                if( _fontSizeMode != value )
                {
                    _fontSizeMode = value;

                    OnPropertyChanged( "FontSize" );
                }
            }
        }

        /// <summary>
        /// DisplayInfo, like MovieInfo and PerformanceInfo, does not overload equality, so this
        /// compares references: assigning a new instance always notifies, even when its contents
        /// match the old one.
        /// </summary>
        public DisplayInfo Display
        {
            get { return _display; }
            set
            {
                if( _display != value )
                {
                    _display = value;

                    OnPropertyChanged( "Display" );
                }
            }
        }

        public MovieInfo Movie
        {
            get { return _movie; }
            set
            {
                if( _movie != value )
                {
                    _movie = value;

                    OnPropertyChanged( "Movie" );
                }
            }
        }

        public PerformanceInfo Performance
        {
            get { return _performance; }
            set
            {
                if( _performance != value )
                {
                    _performance = value;

                    OnPropertyChanged( "Performance" );
                }
            }
        }

        /// <summary>
        /// The returned collection is the live list; edits made through it are what SaveSettings
        /// writes.
        /// </summary>
        public ObservableCollection<DentalPlanInfo> RecentPlans
        {
            get { return _recentPlans; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the recent plans list is created here; CultureInfo, Display, Movie and Performance
        /// stay null, and FontSize stays at its zero value, until LoadSettings finds their parts of
        /// the file.
        /// </summary>
        public ApplicationSettings( )
        {
            _recentPlans = new ObservableCollection<DentalPlanInfo>( );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the file and replaces the settings from it. A section missing from the file leaves
        /// its property as it was, null on a fresh instance, while a section that is present is
        /// rebuilt on a new object, so any value the file does not hold falls back to that object's
        /// defaults.
        /// </summary>
        public void LoadSettings( )
        {
            _settingsDocument = new XmlDocument( );

            // Throws if the file is missing or is not well-formed XML; the steps below then do not
            // run, though _settingsDocument already holds the new, empty document.
            _settingsDocument.Load( _settingsPath );

            XmlNode rootNode = _settingsDocument.DocumentElement;

            // CultureInfo.GetCultureInfo throws CultureNotFoundException for a name it does not
            // know, which stops the rest of the load.
            if( rootNode.Attributes[ "Culture" ] != null )
                CultureInfo = CultureInfo.GetCultureInfo( rootNode.Attributes[ "Culture" ].Value );

            // Enum.Parse accepts a member name, matched case-sensitively, or a number; any other
            // text throws ArgumentException and stops the load.
            if( rootNode.Attributes[ "FontSize" ] != null )
                FontSize = ( FontSizeMode )Enum.Parse( typeof( FontSizeMode ), rootNode.Attributes[ "FontSize" ].Value );

            // The string indexer returns the first child element with this name, or null when
            // there is none, and every null check below relies on that.
            var displayNode = rootNode[ "Display" ];

            //	Display Mode

            if( displayNode != null )
            {
                // Display is assigned before it is filled, so its change notice arrives with the
                // default colours and the values read below then raise the DisplayInfo's own
                // events. The active, selected, cutting and gingiva colours are not stored in the
                // file and keep the constructor defaults.
                Display = new DisplayInfo( );

                XmlNode viewMode = displayNode[ "DisplayMode" ];

                if( viewMode != null )
                {
                    // The four single colours go through the typed GetAttribute extension;
                    // OccContac is read as raw text because it packs two colours into one
                    // attribute.
                    Display.Background = viewMode.GetAttribute<Color>( "Background" );
                    Display.Tooth = viewMode.GetAttribute<Color>( "Tooth" );
                    Display.Attachment = viewMode.GetAttribute<Color>( "Attachment" );
                    Display.ToothNumber = viewMode.GetAttribute<Color>( "ToothNumber" );

                    var occlusalContacts = viewMode.GetAttribute<string>( "OccContac" );

                    // When the value is null, both occlusal colours keep the DisplayInfo defaults.
                    if( occlusalContacts != null )
                    {
                        // Splits on the first '|': "#FF008000|#FFFF0000" gives separator 9, the
                        // main colour "#FF008000" and the alternative "#FFFF0000". Text without
                        // '|' takes the else branch and gives both properties the same colour.
                        var separator = occlusalContacts.IndexOf( '|' );

                        if( separator >= 0 )
                        {
                            var occlusalContactsSuperColor = occlusalContacts.Substring( 0, separator );
                            var occlusalContactsAlternativeColor = occlusalContacts.Substring( separator + 1 );

                            // ColorConverter.ConvertFromString throws FormatException for text it
                            // cannot parse as a colour, which ends the load at this point.
                            Display.OcclusalContacts = ( Color )ColorConverter.ConvertFromString( occlusalContactsSuperColor );
                            Display.OcclusalContactsAlternative = ( Color )ColorConverter.ConvertFromString( occlusalContactsAlternativeColor );
                        }
                        else
                        {
                            Display.OcclusalContacts = Display.OcclusalContactsAlternative = ( Color )ColorConverter.ConvertFromString( occlusalContacts );
                        }
                    }
                }

                // Rotation lives in a separate View child of Display; without that child the
                // rotation keeps the RotationMode zero value.
                var viewNode = displayNode[ "View" ];

                if( viewNode != null )
                {
                    Display.Rotation = viewNode.GetAttribute<RotationMode>( "Rotation" );
                }

                // The IPR flag also has its own child element; without it the flag stays false.
                XmlNode iprNode = displayNode[ "IPR" ];

                if( iprNode != null )
                {
                    Display.AllowNonrecommendedIPRValues = iprNode.GetAttribute<bool>( "AllowNonrecommendedIPRValues" );
                }
            }

            // Doctor and patient options are read from the Check section into a new MovieInfo;
            // without that section Movie keeps its previous value.
            var checkNode = rootNode[ "Check" ];

            if( checkNode != null )
            {
                Movie = new MovieInfo( );

                var movieCheckNode = checkNode[ "MovieCheck" ];

                if( movieCheckNode != null )
                {
                    Movie.DisplayDoctor = movieCheckNode.GetAttribute<bool>( "Doctor" );
                    Movie.DoctorName = movieCheckNode.GetAttribute<string>( "DoctorName" );
                    Movie.DoctorPhoneNumber = movieCheckNode.GetAttribute<string>( "DoctorPhoneNumber" );
                    Movie.DoctorWebsite = movieCheckNode.GetAttribute<string>( "DoctorWebsite" );
                }

                // PatientCheck is read independently of MovieCheck, so either child may be missing
                // and the other still loads.
                XmlNode patientCheckNode = checkNode[ "PatientCheck" ];

                if( patientCheckNode != null )
                {
                    Movie.DisplayPatient = patientCheckNode.GetAttribute<bool>( "Patient" );
                    Movie.PatientDisplayMode = patientCheckNode.GetAttribute<NameDisplayMode>( "PatientDisplayMode" );
                }
            }

            var recentPlansNode = rootNode[ "RecentPlans" ];

            if( recentPlansNode != null )
            {
                // The list is emptied first, so the second LoadSettings at start (GlobalManager,
                // then App.OnStartup) lists each saved plan once. Order in the file becomes order
                // in the list.
                RecentPlans.Clear( );
                // SelectNodes with "Plan" is a relative XPath, so it yields only direct Plan
                // children of RecentPlans, in document order; other children are ignored.
                foreach( XmlNode planNode in recentPlansNode.SelectNodes( "Plan" ) )
                {
                    // Each entry mirrors what SaveSettings writes per plan: the file name, the
                    // patient's first and last name as two attributes, and the last visit date.
                    var plan = new DentalPlanInfo
                    {
                        FileName = planNode.GetAttribute<string>( "FileName" ),
                        PatientName = new StructuredPersonName(
                            planNode.GetAttribute<string>( "FirstName" ),
                            planNode.GetAttribute<string>( "LastName" )
                        ),
                        LastVisitDate = planNode.GetAttribute<DateTime>( "LastVisitDate" )
                    };

                    RecentPlans.Add( plan );
                }
            }

            // Performance follows the same pattern: a present section always produces a new
            // PerformanceInfo, and each of its three children is optional.
            XmlNode performanceNode = rootNode[ "Performance" ];

            if( performanceNode != null )
            {
                Performance = new PerformanceInfo( );

                XmlNode contextNode = performanceNode[ "Context" ];

                if( contextNode != null )
                {
                    Performance.IsHardwareAcceleration = contextNode.GetAttribute<bool>( "IsHardwareAcceleration" );
                }

                XmlNode renderNode = performanceNode[ "Render" ];

                if( renderNode != null )
                {
                    Performance.DisplayType = renderNode.GetAttribute<displayType>( "DisplayType" );
                }

                XmlNode colorsNode = performanceNode[ "Colors" ];

                if( colorsNode != null )
                {
                    // These colours are System.Drawing colours, read through the same extension
                    // with a different type argument than the WPF colours of Display.
                    Performance.SuperColor = colorsNode.GetAttribute<System.Drawing.Color>( "SuperColor" );
                    Performance.PonticColor = colorsNode.GetAttribute<System.Drawing.Color>( "PonticColor" );
                }
            }
        }

        /// <summary>
        /// Writes the in-memory values into the document kept by LoadSettings and saves it over the
        /// same file. Each managed section is emptied of children and attributes, or created when
        /// missing, and then refilled, so values that are gone from the model do not linger; a
        /// section whose property is null is removed instead. Root attributes such as Culture and
        /// FontSize are not written here, so they are saved exactly as they were loaded.
        /// </summary>
        public void SaveSettings( )
        {
            // LoadSettings must have run and loaded a document with a root element, because the
            // whole tree is taken from it.
            XmlNode rootNode = _settingsDocument.DocumentElement;

            XmlNode displayNode = rootNode[ "Display" ];

            //	Display Mode

            if( Display != null )
            {
                // RemoveAll clears both the child nodes and the attributes of the element. A newly
                // created section is appended at the end of the root, after any sections already
                // there.
                if( displayNode != null )
                    displayNode.RemoveAll( );
                else
                    displayNode = rootNode.AppendChild( _settingsDocument.CreateElement( "Display" ) );

                XmlNode viewMode = displayNode[ "DisplayMode" ];

                if( viewMode != null )
                    viewMode.RemoveAll( );
                else
                    viewMode = displayNode.AppendChild( _settingsDocument.CreateElement( "DisplayMode" ) );

                // The values are passed in their own types to the SetAttribute extension, which
                // turns them into text that LoadSettings reads back with the matching GetAttribute
                // type.
                viewMode.SetAttribute( "Background", Display.Background );
                viewMode.SetAttribute( "Tooth", Display.Tooth );
                viewMode.SetAttribute( "Attachment", Display.Attachment );
                viewMode.SetAttribute( "ToothNumber", Display.ToothNumber );

                // Both occlusal contact colours go into the one OccContac attribute, split by '|'.
                // LoadSettings splits on the first '|', so the two halves must stay in this order:
                // the main colour first, then the alternative. Each is written without a format,
                // as "#AARRGGBB", which ColorConverter reads back.
                var occlusalContacts = string.Format( "{0}|{1}", Display.OcclusalContacts, Display.OcclusalContactsAlternative );

                viewMode.SetAttribute( "OccContac", occlusalContacts );

                XmlNode viewNode = displayNode[ "View" ];

                if( viewNode != null )
                    viewNode.RemoveAll( );
                else
                    viewNode = displayNode.AppendChild( _settingsDocument.CreateElement( "View" ) );

                viewNode.SetAttribute( "Rotation", Display.Rotation );

                XmlNode iprNode = displayNode[ "IPR" ];

                if( iprNode != null )
                    iprNode.RemoveAll( );
                else
                    iprNode = displayNode.AppendChild( _settingsDocument.CreateElement( "IPR" ) );

                iprNode.SetAttribute( "AllowNonrecommendedIPRValues", Display.AllowNonrecommendedIPRValues );
            }
            else if( displayNode != null )
            {
                // Removing the element means a later LoadSettings leaves Display as it was instead
                // of rebuilding it.
                rootNode.RemoveChild( displayNode );
            }

            XmlNode checkNode = rootNode[ "Check" ];

            //	Movie Check Mode

            if( Movie != null )
            {
                // The Check section is rebuilt in the same way as Display, with one child for
                // doctor options and one for patient options.
                if( checkNode != null )
                    checkNode.RemoveAll( );
                else
                    checkNode = rootNode.AppendChild( _settingsDocument.CreateElement( "Check" ) );

                XmlNode movieCheckNode = checkNode[ "MovieCheck" ];

                if( movieCheckNode != null )
                    movieCheckNode.RemoveAll( );
                else
                    movieCheckNode = checkNode.AppendChild( _settingsDocument.CreateElement( "MovieCheck" ) );

                // Null doctor strings are passed straight to the extension here, unlike the recent
                // plans below, which skip null values.
                movieCheckNode.SetAttribute( "Doctor", Movie.DisplayDoctor );
                movieCheckNode.SetAttribute( "DoctorName", Movie.DoctorName );
                movieCheckNode.SetAttribute( "DoctorPhoneNumber", Movie.DoctorPhoneNumber );
                movieCheckNode.SetAttribute( "DoctorWebsite", Movie.DoctorWebsite );

                XmlNode patientCheckNode = checkNode[ "PatientCheck" ];

                if( patientCheckNode != null )
                    patientCheckNode.RemoveAll( );
                else
                    patientCheckNode = checkNode.AppendChild( _settingsDocument.CreateElement( "PatientCheck" ) );

                patientCheckNode.SetAttribute( "Patient", Movie.DisplayPatient );
                patientCheckNode.SetAttribute( "PatientDisplayMode", Movie.PatientDisplayMode );
            }
            else if( checkNode != null )
            {
                rootNode.RemoveChild( checkNode );
            }

            // Performance is handled like Display and Movie: rewritten when the property is set,
            // removed when it is null.
            XmlNode performanceNode = rootNode[ "Performance" ];

            if( Performance != null )
            {
                if( performanceNode != null )
                    performanceNode.RemoveAll( );
                else
                    performanceNode = rootNode.AppendChild( _settingsDocument.CreateElement( "Performance" ) );

                XmlNode contextNode = performanceNode[ "Context" ];

                if( contextNode != null )
                    contextNode.RemoveAll( );
                else
                    contextNode = performanceNode.AppendChild( _settingsDocument.CreateElement( "Context" ) );

                contextNode.SetAttribute( "IsHardwareAcceleration", Performance.IsHardwareAcceleration );

                XmlNode renderNode = performanceNode[ "Render" ];

                if( renderNode != null )
                    renderNode.RemoveAll( );
                else
                    renderNode = performanceNode.AppendChild( _settingsDocument.CreateElement( "Render" ) );

                renderNode.SetAttribute( "DisplayType", Performance.DisplayType );

                XmlNode colorsNode = performanceNode[ "Colors" ];

                if( colorsNode != null )
                    colorsNode.RemoveAll( );
                else
                    colorsNode = performanceNode.AppendChild( _settingsDocument.CreateElement( "Colors" ) );

                colorsNode.SetAttribute( "SuperColor", Performance.SuperColor );
                colorsNode.SetAttribute( "PonticColor", Performance.PonticColor );
            }
            else if( performanceNode != null )
            {
                rootNode.RemoveChild( performanceNode );
            }

            XmlNode recentPlansNode = rootNode[ "RecentPlans" ];

            //	Recent Plans

            if( recentPlansNode != null )
                recentPlansNode.RemoveAll( );
            else
                recentPlansNode = rootNode.AppendChild( _settingsDocument.CreateElement( "RecentPlans" ) );

            // Plans are written in list order, so the newest plan, kept at index 0 by
            // AddRecentPlan, comes first in the file and first again after loading.
            foreach( var plan in RecentPlans )
            {
                var planNode = recentPlansNode.AppendChild(_settingsDocument.CreateElement("Plan")) as XmlNode;

                // Null values are skipped rather than written, so that attribute is absent from
                // the Plan element on the next load.
                if (plan.FileName != null)
                    planNode.SetAttribute("FileName", plan.FileName);

                if (plan.PatientName != null)
                {
                    if (plan.PatientName.FirstName != null)
                        planNode.SetAttribute("FirstName", plan.PatientName.FirstName);

                    if (plan.PatientName.LastName != null)
                        planNode.SetAttribute("LastName", plan.PatientName.LastName);
                }

                if (plan.LastVisitDate != null)
                    planNode.SetAttribute("LastVisitDate", plan.LastVisitDate);
            }

            // Saving throws if the file cannot be written; the in-memory document keeps the
            // changes either way.
            _settingsDocument.Save(_settingsPath);
        }

        /// <summary>
        /// Moves or adds the plan saved as fileName to the front of the recent list and trims the
        /// list to four entries. The match is by exact, case-sensitive file name. A matching entry
        /// is moved as it is, keeping its stored patient name and visit date; only a new entry
        /// takes its patient name from plan, so plan is read only in that case. Example: with A, B,
        /// C, D listed, adding E gives E, A, B, C, D and drops D; adding C instead gives C, A, B, D
        /// and drops nothing.
        /// </summary>
        public void AddRecentPlan(DentalPlan plan, string fileName)
        {
            // SingleOrDefault throws InvalidOperationException if two entries share the file name;
            // this method itself never leaves a duplicate, because it removes any match before
            // inserting, but LoadSettings adds entries from the file as they are.
            var info = RecentPlans.SingleOrDefault(delegate(DentalPlanInfo si) { return si.FileName == fileName; });

            if (info != null)
                RecentPlans.Remove(info);
            else
            {
                info = new DentalPlanInfo { FileName = fileName };

                info.PatientName = plan.PatientName;
            }

            // Index 0 is the newest entry, and that order is what SaveSettings persists.
            RecentPlans.Insert(0, info);

            // Drops entries from the end, the oldest, until at most four remain; after a single
            // insert this removes at most one entry.
            while (RecentPlans.Count > 4)
                RecentPlans.RemoveAt(RecentPlans.Count - 1);
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Colour and view options for the display. Only Background, Tooth, Attachment,
        /// ToothNumber, the two occlusal contact colours, Rotation and AllowNonrecommendedIPRValues
        /// are read and written by ApplicationSettings; the other colours live only in memory and
        /// start from the defaults.
        /// </summary>
        public class DisplayInfo : INotifyPropertyChanged
        {
            #region Events

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if( PropertyChanged != null )
                    PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }

            #endregion

            #region Constants

            /// <summary>
            /// These are static but not readonly, and are parsed once when the type is first used;
            /// the constructor copies them into each new instance, so changing one later affects
            /// only instances created afterwards.
            /// </summary>
            public static Color DEFAULT_BACKGROUND = ( Color )ColorConverter.ConvertFromString( "#FF000000" );
            public static Color DEFAULT_TOOTH_NUMBER = ( Color )ColorConverter.ConvertFromString( "#FFFFFFFF" );
            public static Color DEFAULT_TOOTH = ( Color )ColorConverter.ConvertFromString( "#FFFFFF00" );
            public static Color DEFAULT_TOOTH_ACTIVE = ( Color )ColorConverter.ConvertFromString( "#FFFFFFFF" );
            public static Color DEFAULT_TOOTH_SELECTED = ( Color )ColorConverter.ConvertFromString( "#FFFFFFFF" );
            public static Color DEFAULT_ATTACHMENT = Colors.Coral;
            public static Color DEFAULT_ATTACHMENT_ACTIVE = ( Color )ColorConverter.ConvertFromString( "#FFFF00FF" );
            public static Color DEFAULT_ATTACHMENT_SELECTED = ( Color )ColorConverter.ConvertFromString( "#FFFF00FF" );
            public static Color DEFAULT_CUTTING = Colors.LightBlue;
            public static Color DEFAULT_CUTTING_ACTIVE = Colors.LightBlue;
            public static Color DEFAULT_CUTTING_SELECTED = Colors.LightBlue;
            public static Color DEFAULT_GINGIVA = ( Color )ColorConverter.ConvertFromString( "#FFFF0000" );
            public static Color DEFAULT_OCCLUSALCONTACTS = Colors.Green;
            public static Color DEFAULT_OCCLUSALCONTACTS_ALTERNATIVE = Colors.Red;

            #endregion

            #region Fields

            private Color _background;
            private Color _toothNumber;
            private Color _tooth;
            private Color _toothActive;
            private Color _toothSelected;
            private Color _attachment;
            private Color _attachmentActive;
            private Color _attachmentSelected;
            private Color _cutting;
            private Color _cuttingActive;
            private Color _cuttingSelected;
            private Color _gingiva;
            private Color _occlusalContacts;
            private Color _occlusalContactsAlternative;
            private RotationMode _rotationMode;
            private bool _allowNonrecommendedIPRValues;

            #endregion

            #region Properties

            /// <summary>
            /// As in the outer class, a change notice fires only on a real change; WPF colours
            /// compare by value, so setting an equal colour raises nothing.
            /// </summary>
            public Color Background
            {
                get { return _background; }
                set
                {
                    if( _background != value )
                    {
                        _background = value;

                        OnPropertyChanged( "Background" );
                    }
                }
            }

            public Color ToothNumber
            {
                get { return _toothNumber; }
                set
                {
                    if( _toothNumber != value )
                    {
                        _toothNumber = value;

                        OnPropertyChanged( "ToothNumber" );
                    }
                }
            }

            public Color Tooth
            {
                get { return _tooth; }
                set
                {
                    if( _tooth != value )
                    {
                        _tooth = value;

                        OnPropertyChanged( "Tooth" );
                    }
                }
            }

            public Color ToothActive
            {
                get { return _toothActive; }
                set
                {
                    if( _toothActive != value )
                    {
                        _toothActive = value;

                        OnPropertyChanged( "ToothActive" );
                    }
                }
            }

            public Color ToothSelected
            {
                get { return _toothSelected; }
                set
                {
                    if( _toothSelected != value )
                    {
                        _toothSelected = value;

                        OnPropertyChanged( "ToothSelected" );
                    }
                }
            }

            public Color Attachment
            {
                get { return _attachment; }
                set
                {
                    if( _attachment != value )
                    {
                        _attachment = value;

                        OnPropertyChanged( "Attachment" );
                    }
                }
            }

            public Color AttachmentActive
            {
                get { return _attachmentActive; }
                set
                {
                    if( _attachmentActive != value )
                    {
                        _attachmentActive = value;

                        OnPropertyChanged( "AttachmentActive" );
                    }
                }
            }

            public Color AttachmentSelected
            {
                get { return _attachmentSelected; }
                set
                {
                    if( _attachmentSelected != value )
                    {
                        _attachmentSelected = value;

                        OnPropertyChanged( "AttachmentSelected" );
                    }
                }
            }

            public Color Cutting
            {
                get { return _cutting; }
                set
                {
                    if( _cutting != value )
                    {
                        _cutting = value;

                        OnPropertyChanged( "Cutting" );
                    }
                }
            }

            public Color CuttingActive
            {
                get { return _cuttingActive; }
                set
                {
                    if( _cuttingActive != value )
                    {
                        _cuttingActive = value;

                        OnPropertyChanged( "CuttingActive" );
                    }
                }
            }

            public Color CuttingSelected
            {
                get { return _cuttingSelected; }
                set
                {
                    if( _cuttingSelected != value )
                    {
                        _cuttingSelected = value;

                        OnPropertyChanged( "CuttingSelected" );
                    }
                }
            }

            public Color Gingiva
            {
                get { return _gingiva; }
                set
                {
                    if( _gingiva != value )
                    {
                        _gingiva = value;

                        OnPropertyChanged( "Gingiva" );
                    }
                }
            }

            public Color OcclusalContacts
            {
                get { return _occlusalContacts; }
                set
                {
                    if( _occlusalContacts != value )
                    {
                        _occlusalContacts = value;

                        OnPropertyChanged( "OcclusalContacts" );
                    }
                }
            }

            public Color OcclusalContactsAlternative
            {
                get { return _occlusalContactsAlternative; }
                set
                {
                    if( _occlusalContactsAlternative != value )
                    {
                        _occlusalContactsAlternative = value;

                        OnPropertyChanged( "OcclusalContactsAlternative" );
                    }
                }
            }

            public RotationMode Rotation
            {
                get { return _rotationMode; }
                set
                {
                    if( _rotationMode != value )
                    {
                        _rotationMode = value;

                        OnPropertyChanged( "Rotation" );
                    }
                }
            }

            public bool AllowNonrecommendedIPRValues
            {
                get { return _allowNonrecommendedIPRValues; }
                set
                {
                    if( _allowNonrecommendedIPRValues != value )
                    {
                        _allowNonrecommendedIPRValues = value;

                        OnPropertyChanged( "AllowNonrecommendedIPRValues" );
                    }
                }
            }

            #endregion

            #region Constructors

            /// <summary>
            /// Copies each DEFAULT_ colour into its field; Rotation and
            /// AllowNonrecommendedIPRValues get no default here and start at the RotationMode zero
            /// value and false.
            /// </summary>
            public DisplayInfo( )
            {
                _background = DEFAULT_BACKGROUND;
                _toothNumber = DEFAULT_TOOTH_NUMBER;
                _tooth = DEFAULT_TOOTH;
                _toothActive = DEFAULT_TOOTH_ACTIVE;
                _toothSelected = DEFAULT_TOOTH_SELECTED;
                _attachment = DEFAULT_ATTACHMENT;
                _attachmentActive = DEFAULT_ATTACHMENT_ACTIVE;
                _attachmentSelected = DEFAULT_ATTACHMENT_SELECTED;
                _cutting = DEFAULT_CUTTING;
                _cuttingActive = DEFAULT_CUTTING_ACTIVE;
                _cuttingSelected = DEFAULT_CUTTING_SELECTED;
                _gingiva = DEFAULT_GINGIVA;
                _occlusalContacts = DEFAULT_OCCLUSALCONTACTS;
                _occlusalContactsAlternative = DEFAULT_OCCLUSALCONTACTS_ALTERNATIVE;
            }

            #endregion
        }

        /// <summary>
        /// Doctor and patient options stored in the Check section. No constructor sets values, so
        /// until they are loaded the flags are false, the strings null and PatientDisplayMode is
        /// its zero value.
        /// </summary>
        public class MovieInfo : INotifyPropertyChanged
        {
            #region Events

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if( PropertyChanged != null )
                    PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }

            #endregion

            #region Fields

            private bool _displayDoctor;
            private string _doctorName;
            private string _doctorPhoneNumber;
            private string _doctorWebsite;
            private bool _displayPatient;
            private NameDisplayMode _patientDisplayMode;

            #endregion

            #region Properties

            public bool DisplayDoctor
            {
                get { return _displayDoctor; }
                set
                {
                    if( _displayDoctor != value )
                    {
                        _displayDoctor = value;

                        OnPropertyChanged( "DisplayDoctor" );
                    }
                }
            }

            /// <summary>
            /// Strings compare by content, so assigning an equal string, even a different instance,
            /// raises nothing.
            /// </summary>
            public string DoctorName
            {
                get { return _doctorName; }
                set
                {
                    if( _doctorName != value )
                    {
                        _doctorName = value;

                        OnPropertyChanged( "DoctorName" );
                    }
                }
            }

            public string DoctorPhoneNumber
            {
                get { return _doctorPhoneNumber; }
                set
                {
                    if( _doctorPhoneNumber != value )
                    {
                        _doctorPhoneNumber = value;

                        OnPropertyChanged( "DoctorPhoneNumber" );
                    }
                }
            }

            public string DoctorWebsite
            {
                get { return _doctorWebsite; }
                set
                {
                    if( _doctorWebsite != value )
                    {
                        _doctorWebsite = value;

                        OnPropertyChanged( "DoctorWebsite" );
                    }
                }
            }

            public bool DisplayPatient
            {
                get { return _displayPatient; }
                set
                {
                    if( _displayPatient != value )
                    {
                        _displayPatient = value;

                        OnPropertyChanged( "DisplayPatient" );
                    }
                }
            }

            public NameDisplayMode PatientDisplayMode
            {
                get { return _patientDisplayMode; }
                set
                {
                    if( _patientDisplayMode != value )
                    {
                        _patientDisplayMode = value;

                        OnPropertyChanged( "PatientDisplayMode" );
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Rendering options stored in the Performance section. Its colours are
        /// System.Drawing.Color, not the System.Windows.Media colours of DisplayInfo, so the two
        /// kinds cannot be assigned to each other; an unset colour is Color.Empty.
        /// </summary>
        public class PerformanceInfo : INotifyPropertyChanged
        {
            #region Events

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if( PropertyChanged != null )
                    PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }

            #endregion

            #region Fields

            private bool _isHardwareAcceleration;
            private displayType _displayType;
            private System.Drawing.Color _superColor;
            private System.Drawing.Color _ponticColor;

            #endregion

            #region Properties

            public bool IsHardwareAcceleration
            {
                get { return _isHardwareAcceleration; }
                set
                {
                    if( _isHardwareAcceleration != value )
                    {
                        _isHardwareAcceleration = value;

                        OnPropertyChanged( "IsHardwareAcceleration" );
                    }
                }
            }

            public displayType DisplayType
            {
                get { return _displayType; }
                set
                {
                    if( _displayType != value )
                    {
                        _displayType = value;

                        OnPropertyChanged( "DisplayType" );
                    }
                }
            }

            /// <summary>
            /// System.Drawing.Color equality also compares whether a colour is named, so a named
            /// colour and an ARGB colour with the same channels count as different, and the
            /// assignment notifies.
            /// </summary>
            public System.Drawing.Color SuperColor
            {
                get { return _superColor; }
                set
                {
                    if( _superColor != value )
                    {
                        _superColor = value;

                        OnPropertyChanged( "SuperColor" );
                    }
                }
            }

            public System.Drawing.Color PonticColor
            {
                get { return _ponticColor; }
                set
                {
                    if( _ponticColor != value )
                    {
                        _ponticColor = value;

                        OnPropertyChanged( "PonticColor" );
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
