/*
 * Runs a modal settings window that shows preset colour lists and an ApplicationSettings object,
 * and writes the user's choices back to that object only when OK succeeds. Assigning Settings or
 * PatientName fires static change callbacks. These copy the stored rotation and name modes into
 * private fields, tick the matching radio buttons and format the patient name text; the radio
 * handlers then update those fields as the user clicks. Colour-picker handlers pass each pick to
 * the SetColor family, converted to a System.Drawing.Color except for the background, and only
 * once VM is assigned. OK parses two "#AARRGGBB" text boxes, copies every control into Settings
 * and sets DialogResult to true, while Cancel runs DataBinding on the stored colours and sets it
 * to false. Every event handler catches its own exceptions, breaks into an attached debugger and
 * hands the exception to the shared Helper.
 */
using cyleLio.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using cyleLio.Core;
using Xceed.Wpf.Toolkit;
using cyleLio.ViewModel;
using devDept.Eyeshot;
using System.Diagnostics;
using System.Net;

namespace cyleLio.View
{
    /// <summary>
    /// SettingsDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsDialog : Window
    {
        #region Properties
        /// <summary>
        /// Get/Set the collection of colors available to use in the color combobox
        /// 获取/设置组合颜色框中可用颜色的集合
        /// </summary>
        public ObservableCollection<ColorItem> BackgroundColors
        {
            // Returns whatever is stored on the dependency property, which after construction is
            // the preset list built by the setter below.
            get { return (ObservableCollection<ColorItem>)GetValue(BackgroundColorsProperty); }
            set
            {
                // The assigned value is ignored: every set stores a new list of three fixed
                // entries, each an opaque ARGB colour (alpha 255) paired with a localized name
                // from the resource strings, so a caller only has to pass any collection to fill
                // it.
                ObservableCollection<ColorItem> tempValue = new ObservableCollection<ColorItem>();
                tempValue.Add(new ColorItem(Color.FromArgb(255, 223, 223, 223), cyleLio.Resource.Strings.Lang_DefaultBackgroundColor));
                tempValue.Add(new ColorItem(Color.FromArgb(255, 168, 175, 195), cyleLio.Resource.Strings.Lang_SpecialBackgroundColor1));
                tempValue.Add(new ColorItem(Color.FromArgb(255, 173, 180, 191), cyleLio.Resource.Strings.Lang_SpecialBackgroundColor2));

                SetValue(BackgroundColorsProperty, tempValue);
            }
        }

        /// <summary>
        /// Registered with empty PropertyMetadata, so there is no default value and no change
        /// callback, and the property stays null until the setter above runs.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorsProperty =
            DependencyProperty.Register("BackgroundColors", typeof(ObservableCollection<ColorItem>), typeof(SettingsDialog), new PropertyMetadata());

        /// <summary>
        /// Get/Set the collection of colors available to use in the color combobox
        /// 获取/设置组合颜色框中可用颜色的集合
        /// </summary>
        public ObservableCollection<ColorItem> ToothColors
        {
            get { return (ObservableCollection<ColorItem>)GetValue(ToothColorsProperty); }
            set
            {
                // The same pattern as BackgroundColors: the passed collection is discarded and
                // three fixed tooth presets are stored instead.
                ObservableCollection<ColorItem> tempValue = new ObservableCollection<ColorItem>();
                tempValue.Add(new ColorItem(Color.FromArgb(255, 235, 228, 217), cyleLio.Resource.Strings.Lang_CreamWithSoftYellowTone));
                tempValue.Add(new ColorItem(Color.FromArgb(255, 252, 249, 239), cyleLio.Resource.Strings.Lang_LightCreamWithSoftYellowTone));
                tempValue.Add(new ColorItem(Color.FromArgb(255, 249, 238, 219), cyleLio.Resource.Strings.Lang_BabyToothBeige));

                SetValue(ToothColorsProperty, tempValue);
            }
        }

        public static readonly DependencyProperty ToothColorsProperty =
            DependencyProperty.Register("ToothColors", typeof(ObservableCollection<ColorItem>), typeof(SettingsDialog), new PropertyMetadata());

        public ObservableCollection<ColorItem> AttachmentColors
        {
            get { return (ObservableCollection<ColorItem>)GetValue(AttachmentColorsProperty); }
            set
            {
                // Two fixed entries; the second uses the same ARGB value and resource name as the
                // second tooth preset.
                ObservableCollection<ColorItem> tempValue = new ObservableCollection<ColorItem>();
                tempValue.Add(new ColorItem(Color.FromArgb(255, 29, 174, 236), cyleLio.Resource.Strings.Lang_MintBlue));
                tempValue.Add(new ColorItem(Color.FromArgb(255, 252, 249, 239), cyleLio.Resource.Strings.Lang_LightCreamWithSoftYellowTone));
                SetValue(AttachmentColorsProperty, tempValue);
            }
        }
        public static readonly DependencyProperty AttachmentColorsProperty =
            DependencyProperty.Register("AttachmentColors", typeof(ObservableCollection<ColorItem>), typeof(SettingsDialog), new PropertyMetadata());

        public ObservableCollection<ColorItem> ToothNumColors
        {
            get { return (ObservableCollection<ColorItem>)GetValue(ToothNumColorsProperty); }
            set
            {
                // Holds a single fixed entry, whatever collection is assigned.
                ObservableCollection<ColorItem> tempValue = new ObservableCollection<ColorItem>();
                tempValue.Add(new ColorItem(Color.FromArgb(255, 250, 67, 67), cyleLio.Resource.Strings.Lang_CrimsonRed));
                SetValue(ToothNumColorsProperty, tempValue);
            }
        }
        public static readonly DependencyProperty ToothNumColorsProperty =
            DependencyProperty.Register("ToothNumColors", typeof(ObservableCollection<ColorItem>), typeof(SettingsDialog), new PropertyMetadata());

        public ObservableCollection<ColorItem> OcclusalContactsColors
        {
            get { return (ObservableCollection<ColorItem>)GetValue(OcclusalContactsColorsProperty); }
            set
            {
                // Two fixed entries replace whatever collection is assigned.
                ObservableCollection<ColorItem> tempValue = new ObservableCollection<ColorItem>();
                tempValue.Add(new ColorItem(Color.FromArgb(255, 59, 59, 59), cyleLio.Resource.Strings.Lang_DeepGray));
                tempValue.Add(new ColorItem(Color.FromArgb(255, 84, 162, 250), cyleLio.Resource.Strings.Lang_SkyBlue));

                SetValue(OcclusalContactsColorsProperty, tempValue);
            }
        }
        public static readonly DependencyProperty OcclusalContactsColorsProperty =
            DependencyProperty.Register("OcclusalContactsColors", typeof(ObservableCollection<ColorItem>), typeof(SettingsDialog), new PropertyMetadata());

        public ObservableCollection<ColorItem> OcclusalContactsAlternativeColors
        {
            get { return (ObservableCollection<ColorItem>)GetValue(OcclusalContactsAlternativeColorsProperty); }
            set
            {
                // Two fixed entries replace whatever collection is assigned.
                ObservableCollection<ColorItem> tempValue = new ObservableCollection<ColorItem>();

                tempValue.Add(new ColorItem(Color.FromArgb(255, 32, 177, 97), cyleLio.Resource.Strings.Lang_GrassGreen));
                tempValue.Add(new ColorItem(Color.FromArgb(255, 125, 125, 87), cyleLio.Resource.Strings.Lang_Olive));

                SetValue(OcclusalContactsAlternativeColorsProperty, tempValue);
            }
        }
        public static readonly DependencyProperty OcclusalContactsAlternativeColorsProperty =
            DependencyProperty.Register("OcclusalContactsAlternativeColors", typeof(ObservableCollection<ColorItem>), typeof(SettingsDialog), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the ApplicationSettings
        /// </summary>
        public ApplicationSettings Settings
        {
            get { return (ApplicationSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        /// <summary>
        /// The change callback refreshes the rotation mode, the name display mode, their radio
        /// buttons and the patient name text whenever a new settings object is assigned.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(ApplicationSettings), typeof(SettingsDialog),
                                        new PropertyMetadata(SettingsChanged));

        /// <summary>
        /// Gets or sets the name of the patient
        /// </summary>
        public StructuredPersonName PatientName
        {
            get { return (StructuredPersonName)GetValue(PatientNameProperty); }
            set { SetValue(PatientNameProperty, value); }
        }

        /// <summary>
        /// The change callback reformats txtPatientName whenever a new name object is assigned,
        /// using the mode stored in Settings.Movie.
        /// </summary>
        public static readonly DependencyProperty PatientNameProperty =
            DependencyProperty.Register("PatientName", typeof(StructuredPersonName), typeof(SettingsDialog),
                                        new PropertyMetadata(PatientNameChanged));

        /// <summary>
        /// Gets or sets the DisplayTypes
        /// </summary>
        public ObservableCollection<displayType> DisplayTypes
        {
            get { return (ObservableCollection<displayType>)GetValue(DisplayTypeProperty); }
            set {
                // The assigned value is discarded and five fixed Eyeshot display types are stored,
                // in the order given here.
                ObservableCollection<displayType> tempValue = new ObservableCollection<displayType>()
                {
                    displayType.Flat,
                    displayType.HiddenLines,
                    displayType.Rendered,
                    displayType.Shaded,
                    displayType.Wireframe
                }; SetValue(DisplayTypeProperty, tempValue);
            }
        }

        /// <summary>
        /// Registered under the name "DisplayTypes" to match the wrapper property above; the
        /// field's own name plays no part in property lookup.
        /// </summary>
        public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register("DisplayTypes", typeof(ObservableCollection<displayType>), typeof(SettingsDialog), new PropertyMetadata());

        /// <summary>
        /// Holds the rotation choice until OK copies it into Settings.Display.Rotation; it is
        /// filled by SettingsChanged and then changed by the three rotation radio handlers.
        /// </summary>
        RotationMode _rotationMode;
        /// <summary>
        /// Holds the name order until OK copies it into Settings.Movie.PatientDisplayMode; the name
        /// radio handlers also use it to reformat txtPatientName at once.
        /// </summary>
        NameDisplayMode _nameDisplayMode;
        #endregion

        #region Constructor
        public SettingsDialog()
        {
            // The preset collections are filled before InitializeComponent creates the controls.
            // The Settings and PatientName callbacks touch controls that InitializeComponent
            // creates, so those properties can only be assigned after this constructor returns.
            InitializeCollections();
            InitializeComponent();
        }

        private void InitializeCollections()
        {
            // Each assignment goes through the custom setter, which throws away the empty
            // collection and stores the preset list.
            BackgroundColors = new ObservableCollection<ColorItem>();

            ToothColors = new ObservableCollection<ColorItem>();

            AttachmentColors = new ObservableCollection<ColorItem>();

            ToothNumColors = new ObservableCollection<ColorItem>();

            OcclusalContactsColors = new ObservableCollection<ColorItem>();

            OcclusalContactsAlternativeColors = new ObservableCollection<ColorItem>();

            DisplayTypes = new ObservableCollection<displayType>();
        }
        #endregion

        #region Event
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Expected layout is "#AARRGGBB". For example, "#80FF8000" gives alpha 0x80 = 128,
                // red 255, green 128 and blue 0. The first character is never checked, and
                // characters after the ninth are ignored.
                string tempPonticColor = txtPonticColor.Text;
                // Shorter text throws ArgumentOutOfRangeException, and non-hex digits throw
                // FormatException. Either way the exception is handled below before any setting
                // is written, and DialogResult is not set.
                int aValue = Convert.ToInt32(tempPonticColor.Substring(1, 2), 16);
                int rValue = Convert.ToInt32(tempPonticColor.Substring(3, 2), 16);
                int gValue = Convert.ToInt32(tempPonticColor.Substring(5, 2), 16);
                int bValue = Convert.ToInt32(tempPonticColor.Substring(7, 2), 16);

                // Two hex digits can be at most 255, so FromArgb cannot reject a channel here;
                // only malformed text fails, in the parsing above.
                System.Drawing.Color ponticColor = System.Drawing.Color.FromArgb(aValue, rValue, gValue, bValue);

                // This uses the same "#AARRGGBB" layout as the pontic colour.
                string tempSuperColor = txtSuperColor.Text;
                aValue = Convert.ToInt32(tempSuperColor.Substring(1, 2), 16);
                rValue = Convert.ToInt32(tempSuperColor.Substring(3, 2), 16);
                gValue = Convert.ToInt32(tempSuperColor.Substring(5, 2), 16);
                bValue = Convert.ToInt32(tempSuperColor.Substring(7, 2), 16);

                System.Drawing.Color superColor = System.Drawing.Color.FromArgb(aValue, rValue, gValue, bValue);

                // Settings and its Display, Movie and Performance parts must be non-null. A null
                // one throws NullReferenceException, which is caught below, and the dialog stays
                // open.
                Settings.Display.Background = cpBackground.SelectedColor;
                Settings.Display.Tooth = cpTooth.SelectedColor;
                Settings.Display.ToothNumber = cpToothNum.SelectedColor;
                Settings.Display.Attachment = cpAttachment.SelectedColor;
                Settings.Display.OcclusalContacts = cpOcclusalContacts.SelectedColor;
                Settings.Display.OcclusalContactsAlternative = cpOcclusalContactsAlternative.SelectedColor;
                Settings.Display.Rotation = _rotationMode;
                Settings.Display.AllowNonrecommendedIPRValues = cbxAllowNonrecommendedIPRValues.IsChecked.GetValueOrDefault();

                Settings.Movie.DisplayDoctor = cbxDisplayDoctor.IsChecked.GetValueOrDefault();
                Settings.Movie.DoctorName = txtDoctorName.Text;
                Settings.Movie.DoctorPhoneNumber = txtPhoneNumber.Text;
                Settings.Movie.DoctorWebsite = txtWebSite.Text;
                Settings.Movie.DisplayPatient = cbxDisplayPatient.IsChecked.GetValueOrDefault();
                Settings.Movie.PatientDisplayMode = _nameDisplayMode;

                // Unboxing throws when no display type is selected. The Display and Movie values
                // written above then stay written, while Performance and DialogResult are left
                // unchanged.
                Settings.Performance.DisplayType = (devDept.Eyeshot.displayType)cbxDisplayType.SelectedItem;
                Settings.Performance.IsHardwareAcceleration = cbxAcceleration.IsChecked.GetValueOrDefault();

                Settings.Performance.PonticColor = ponticColor;

                Settings.Performance.SuperColor = superColor;

                // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
                // return true; any failure before this line leaves the window open.
                this.DialogResult = true;
            }
            catch (WebException webEx)
            {
                // The WebException clause has to precede the general Exception clause, since C#
                // rejects a catch that an earlier clause already covers. Under a debugger,
                // execution stops here before the helper runs.
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                    if (Debugger.IsAttached) Debugger.Break();
                // Any other failure, including the parse errors from the colour text boxes, is
                // reported through the shared helper and leaves DialogResult unset.
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DataBinding runs first and passes the colours stored in Settings through the
                // SetColor family. If it throws, for example because Settings is null,
                // DialogResult is never set and the window stays open.
                DataBinding();
                this.DialogResult = false;
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void rbtnRotationFreeForm_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the field changes here; Settings.Display.Rotation keeps its old value
                // unless OK is pressed.
                _rotationMode = RotationMode.FreeForm;
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void rbtnRotationSimple_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                _rotationMode = RotationMode.Simple;
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void rbtnRotationPrecise_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                _rotationMode = RotationMode.Precise;
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void rbtnNameDisplayMode_FirstLast_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The field is updated before the name is formatted, so it keeps the new mode even
                // if PatientName is null and ToString throws into the catch below.
                _nameDisplayMode = NameDisplayMode.FirstLast;
                // PatientName must be non-null; a null name throws NullReferenceException, which
                // this handler reports through the helper.
                txtPatientName.Text = PatientName.ToString(_nameDisplayMode);
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void rbtnNameDisplayMode_LastFirst_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same order as the FirstLast handler: the mode is stored first, then the name is
                // reformatted with it.
                _nameDisplayMode = NameDisplayMode.LastFirst; 
                txtPatientName.Text = PatientName.ToString(_nameDisplayMode);
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }
        #endregion

        #region Method
        private static void SettingsChanged(Object obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all instances, so the dialog whose Settings
            // changed is recovered from the sender.
            SettingsDialog dialog = (SettingsDialog)obj;

            // A null Settings leaves the fields and radio buttons as they were; a null Display or
            // Movie skips only its own block.
            if (dialog.Settings != null)
            {
                if ((dialog.Settings.Display != null))
                {
                    dialog._rotationMode = dialog.Settings.Display.Rotation;
                    // Each radio button gets the result of an equality test, so exactly one is
                    // ticked when the mode is one of the three values, and none otherwise.
                    dialog.rbtnRotationFreeForm.IsChecked = dialog._rotationMode == RotationMode.FreeForm;
                    dialog.rbtnRotationSimple.IsChecked = dialog._rotationMode == RotationMode.Simple;
                    dialog.rbtnRotationPrecise.IsChecked = dialog._rotationMode == RotationMode.Precise;
                }

                if (dialog.Settings.Movie != null)
                {
                    dialog._nameDisplayMode = dialog.Settings.Movie.PatientDisplayMode;
                    // PatientName must already be set before a Settings object with a non-null
                    // Movie is assigned. A null name throws here, and since this callback has no
                    // catch, the exception reaches whoever assigned Settings.
                    dialog.txtPatientName.Text = dialog.PatientName.ToString(dialog.Settings.Movie.PatientDisplayMode);
                    dialog.rbtnNameDisplayModeFirstLast.IsChecked = dialog._nameDisplayMode == NameDisplayMode.FirstLast;
                    dialog.rbtnNameDisplayModeLastFirst.IsChecked = dialog._nameDisplayMode == NameDisplayMode.LastFirst;
                }
            }
        }

        private static void PatientNameChanged(Object obj, DependencyPropertyChangedEventArgs e)
        {
            SettingsDialog dialog = (SettingsDialog)obj;

            if (dialog.Settings != null)
            {
                if (dialog.Settings.Movie != null)
                {
                    // Formats with the mode stored in Settings, not with _nameDisplayMode, so a
                    // radio choice not yet confirmed by OK is not used here. With Settings or
                    // Movie null, the text is left as is until SettingsChanged fills it.
                    dialog.txtPatientName.Text = dialog.PatientName.ToString(dialog.Settings.Movie.PatientDisplayMode);
                }
            }
        }

        /// <summary>
        /// Applies the colors stored in the settings
        /// </summary>
        private void DataBinding()
        {
            // Each stored colour is rebuilt channel by channel into a System.Drawing.Color, so
            // A=255, R=10, G=20, B=30 stays 255, 10, 20, 30. Settings and Display must be
            // non-null, or the caller's catch reports the failure.
            SetColorSingle(System.Drawing.Color.FromArgb(Settings.Display.ToothNumber.A, Settings.Display.ToothNumber.R, Settings.Display.ToothNumber.G, Settings.Display.ToothNumber.B));
            SetColor(System.Drawing.Color.FromArgb(Settings.Display.Tooth.A, Settings.Display.Tooth.R, Settings.Display.Tooth.G, Settings.Display.Tooth.B));
            SetColorAttachment(System.Drawing.Color.FromArgb(Settings.Display.Attachment.A, Settings.Display.Attachment.R, Settings.Display.Attachment.G, Settings.Display.Attachment.B));
            SetColorCocclusalContacts(System.Drawing.Color.FromArgb(Settings.Display.OcclusalContacts.A, Settings.Display.OcclusalContacts.R, Settings.Display.OcclusalContacts.G, Settings.Display.OcclusalContacts.B));
            // The background goes in as a SolidColorBrush and so reaches the Brush overload, the
            // same one its picker handler uses.
            SetColor(new System.Windows.Media.SolidColorBrush(Settings.Display.Background));

            SetColorCocclusalContacts(System.Drawing.Color.FromArgb(Settings.Display.OcclusalContactsAlternative.A, Settings.Display.OcclusalContactsAlternative.R, Settings.Display.OcclusalContactsAlternative.G, Settings.Display.OcclusalContactsAlternative.B));
        }

        private void cpBackground_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            try
            {
                // Picks made while VM is null are dropped. VM has no change callback, so nothing
                // replays them when VM is set later.
                if (VM != null)
                {
                    // The background stays a WPF brush and is not converted to
                    // System.Drawing.Color, unlike the other pickers.
                    Brush selectedBrush = new SolidColorBrush(cpBackground.SelectedColor);
                    SetColor(selectedBrush);
                }
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void cpTooth_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            try
            {
                if (VM != null)
                {
                    // The WPF colour is copied channel by channel into a System.Drawing.Color with
                    // identical values, because the SetColor overloads below take that type.
                    System.Drawing.Color selectedColor = System.Drawing.Color.FromArgb(cpTooth.SelectedColor.A,
                                                                                       cpTooth.SelectedColor.R,
                                                                                       cpTooth.SelectedColor.G,
                                                                                       cpTooth.SelectedColor.B);
                    SetColor(selectedColor);
                }
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void cpAttachment_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            try
            {
                if (VM != null)
                {
                    System.Drawing.Color selectedColor = System.Drawing.Color.FromArgb(cpAttachment.SelectedColor.A,
                                                                                       cpAttachment.SelectedColor.R,
                                                                                       cpAttachment.SelectedColor.G,
                                                                                       cpAttachment.SelectedColor.B);
                    // Attachment picks go to their own setter, which DataBinding also uses for the
                    // stored attachment colour.
                    SetColorAttachment(selectedColor);
                }
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void cpToothNum_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            try
            {
                if (VM != null)
                {
                    System.Drawing.Color selectedColor = System.Drawing.Color.FromArgb(cpToothNum.SelectedColor.A,
                                                                                       cpToothNum.SelectedColor.R,
                                                                                       cpToothNum.SelectedColor.G,
                                                                                       cpToothNum.SelectedColor.B);
                    // Tooth number picks go to SetColorSingle, which DataBinding also calls first
                    // with the stored tooth number colour.
                    SetColorSingle(selectedColor);
                }
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void cpOcclusalContacts_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            try
            {
                if (VM != null)
                {
                    System.Drawing.Color selectedColor = System.Drawing.Color.FromArgb(cpOcclusalContacts.SelectedColor.A,
                                                                                       cpOcclusalContacts.SelectedColor.R,
                                                                                       cpOcclusalContacts.SelectedColor.G,
                                                                                       cpOcclusalContacts.SelectedColor.B);
                    // Occlusal contact picks go to SetColorCocclusalContacts, the same method
                    // DataBinding calls for this colour.
                    SetColorCocclusalContacts(selectedColor);
                }
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void cpOcclusalContactsAlternative_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            try
            {
                if (VM != null)
                {
                    System.Drawing.Color selectedColor = System.Drawing.Color.FromArgb(cpOcclusalContactsAlternative.SelectedColor.A,
                                                                                       cpOcclusalContactsAlternative.SelectedColor.R,
                                                                                       cpOcclusalContactsAlternative.SelectedColor.G,
                                                                                       cpOcclusalContactsAlternative.SelectedColor.B);
                    // The alternative occlusal colour from this picker goes to SetColorOcc.
                    SetColorOcc(selectedColor);
                }
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Reached from the background picker handler and from DataBinding with the stored
        /// background wrapped in a brush.
        /// </summary>
        private void SetColor(Brush color)
        {
            var vm = VM;
        }

        /// <summary>
        /// Takes the tooth colour, from cpTooth_SelectedColorChanged and from DataBinding.
        /// </summary>
        private void SetColor(System.Drawing.Color color)
        {
            var vm = VM;
        }

        /// <summary>
        /// Takes the attachment colour, from its picker handler and from DataBinding.
        /// </summary>
        private void SetColorAttachment(System.Drawing.Color color)
        {
            var vm = VM;
        }

        /// <summary>
        /// Takes the occlusal contact colour; DataBinding also passes the stored alternative
        /// occlusal colour here.
        /// </summary>
        private void SetColorCocclusalContacts(System.Drawing.Color color)
        {
            var vm = VM;
        }

        /// <summary>
        /// Takes the tooth number colour, from its picker handler and from DataBinding.
        /// </summary>
        private void SetColorSingle(System.Drawing.Color color)
        {
            var vm = VM;
        }

        /// <summary>
        /// Called only from the alternative occlusal colour picker handler.
        /// </summary>
        private void SetColorOcc(System.Drawing.Color color)
        {
            var vm = VM;
        }

        /// <summary>
        /// Gets or sets the TitleBarViewModel
        /// </summary>
        public TitleBarViewModel VM
        {
            // Every colour-picker handler checks this for null before passing its colour on.
            get { return (TitleBarViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        /// <summary>
        /// No metadata is given, so the default is null and assigning VM triggers no callback.
        /// </summary>
        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register("VM", typeof(TitleBarViewModel), typeof(SettingsDialog));

        private void DragWindow(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is down, so
                // mouse moves without a pressed button simply pass through.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes without setting DialogResult and without running DataBinding, so Settings
                // keeps the values it had before the dialog opened.
                Close();
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }
        #endregion
    }
}
