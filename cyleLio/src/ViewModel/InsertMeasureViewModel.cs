/*
 * Keeps an ordered set of lateral cephalometric photos for comparison, one per step. Step 0 uses
 * the patient's photo record and inserted steps use their own x-ray image, both looked up through
 * the main window's view model. Two parallel lists, step numbers and photo strings, share indices
 * and stay sorted by step, so the bound photo collection is always in step order. LoadData()
 * resets to step 0 alone, and later calls to LoadData(step, value) add or remove single steps.
 * ClearData also replaces the measurement results object.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using cyleLio.Common;
using cymeTo.SkullMeasurements.Model;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 插入步骤的头颅侧位片对比：第 0 步取病人资料里的侧位片，插入步骤取各自的侧位片
    /// </summary>
    public class InsertMeasureViewModel : ViewModelBase
    {
        private ObservableCollection<string> _contrastPhotos = new ObservableCollection<string>();
        /// <summary>
        /// Same length and order as _contrastPhotos: index i of each list refers to the same step.
        /// </summary>
        private List<int> _contrastSteps = new List<int>();
        private InsertContrastMeasure _insertContrastMeasure = new InsertContrastMeasure();

        /// <summary>
        /// 按步骤排好的对比照片
        /// </summary>
        public ObservableCollection<string> ContrastPhotos
        {
            get { return _contrastPhotos; }
        }

        public InsertContrastMeasure InsertContrastMeasure
        {
            get { return _insertContrastMeasure; }
            set
            {
                if (_insertContrastMeasure != value)
                {
                    _insertContrastMeasure = value;
                    OnPropertyChanged("InsertContrastMeasure");
                }
            }
        }

        /// <summary>
        /// 重新载入：只显示第 0 步，插入步骤之后经 LoadData(step, true) 加入
        /// </summary>
        public void LoadData()
        {
            ClearData();
            LoadData(0, true);
        }

        /// <summary>
        /// 加入（value 为 true）或移除一个步骤的照片，列表按步骤排序
        /// </summary>
        public void LoadData(int step, bool value)
        {
            // at is the shared position in both lists, or -1 when the step isn't shown.
            int at = _contrastSteps.IndexOf(step);
            if (!value)
            {
                // Removing a step that isn't shown changes nothing but still raises the
                // notification.
                if (at >= 0)
                {
                    _contrastSteps.RemoveAt(at);
                    _contrastPhotos.RemoveAt(at);
                }
                OnPropertyChanged("ContrastPhotos");
                return;
            }
            // A step already shown is not added twice.
            if (at >= 0)
                return;
            string photo = GetStepPhoto(step);
            // Steps without a photo are never added, so _contrastSteps only holds steps that have
            // one.
            if (string.IsNullOrEmpty(photo))
                return;
            // The count of smaller steps is the sorted position. For example, with [0, 3, 7],
            // adding 5 counts 0 and 3, so it is inserted at 2, giving [0, 3, 5, 7].
            int insertIndex = _contrastSteps.Count(s => s < step);
            _contrastSteps.Insert(insertIndex, step);
            _contrastPhotos.Insert(insertIndex, photo);
            OnPropertyChanged("ContrastPhotos");
        }

        public void ClearData()
        {
            _contrastSteps.Clear();
            _contrastPhotos.Clear();
            // Going through the setter lets bindings see the new results object.
            InsertContrastMeasure = new InsertContrastMeasure();
            OnPropertyChanged("ContrastPhotos");
        }

        /// <summary>
        /// Returns null when the main window, its view model, the photo record or a matching insert
        /// step is missing. LoadData then skips the step.
        /// </summary>
        private static string GetStepPhoto(int step)
        {
            var mainWindow = Helper.GetMainWindow();
            if (mainWindow == null || mainWindow.VM == null)
                return null;
            if (step == 0)
                return mainWindow.VM.PatientPhotos == null ? null : mainWindow.VM.PatientPhotos.x_photo2;
            var insertSteps = mainWindow.VM.AllInsertSteps;
            if (insertSteps == null)
                return null;
            // Uses the first insert step whose step_insert equals the requested step.
            var insert = insertSteps.FirstOrDefault(s => s.step_insert == step);
            return (insert == null || insert.x_photo == null) ? null : insert.x_photo.xRayImage2;
        }
    }

    /// <summary>
    /// 对比测量的结果表
    /// </summary>
    public class InsertContrastMeasure
    {
        public List<MeasureResult> MeasureResultList { get; set; } = new List<MeasureResult>();
    }
}
