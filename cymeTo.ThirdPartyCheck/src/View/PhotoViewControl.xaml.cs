/*
 * Shows a patient's photos by loading a PatientPhoto record into a dependency property for the
 * view to bind to. The VM property defaults to the ThirdPartyCheckViewModel singleton, so the
 * constructor's immediate ReloadData call reads the patient id from that instance unless VM has
 * been replaced. ReloadData passes the id to DataAccess.GetPhotoByPatientID and stores the result.
 * Any exception is swallowed, breaking into the debugger only when one is attached, so a failed
 * load leaves PatientPhotos at its previous value.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using cymeTo.ThirdPartyCheck.Common;
using cymeTo.ThirdPartyCheck.ViewModel;

namespace cymeTo.ThirdPartyCheck.View
{
    /// <summary>
    /// Control 中间病人照片
    /// </summary>
    public partial class PhotoViewControl : UserControl
    {
        #region DependencyProperty

        public static readonly DependencyProperty VMProperty =
                DependencyProperty.Register("VM", typeof(ThirdPartyCheckViewModel), typeof(PhotoViewControl), new PropertyMetadata(ThirdPartyCheckViewModel.getInstance()));

        public ThirdPartyCheckViewModel VM
        {
            get { return (ThirdPartyCheckViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        public static readonly DependencyProperty PatientPhotosProperty =
                DependencyProperty.Register("PatientPhotos", typeof(DataAccess.PatientPhoto), typeof(PhotoViewControl), new PropertyMetadata());

        public DataAccess.PatientPhoto PatientPhotos
        {
            get { return (DataAccess.PatientPhoto)GetValue(PatientPhotosProperty); }
            set { SetValue(PatientPhotosProperty, value); }
        }
        #endregion  DependencyProperty

        public PhotoViewControl()
        {
            InitializeComponent();
            ReloadData();
        }

        /// <summary>
        /// 加载病人照片数据
        /// </summary>
        public void ReloadData()
        {
            try
            {
                // Calling this again after Patient_id changes replaces the whole record, and with
                // it the cached images, for the new patient.
                this.PatientPhotos = DataAccess.GetPhotoByPatientID(VM.Patient_id); 
            }
            catch(WebException)
            {
                if (Debugger.IsAttached) Debugger.Break();     // 找不到目录服务器
            }
            catch(Exception)
            {
                if (Debugger.IsAttached) Debugger.Break();
            }
        }
    }
}
