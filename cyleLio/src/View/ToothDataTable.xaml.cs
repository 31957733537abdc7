/*
 * Shows per-tooth movement values of a treatment plan in four six-row grids, two per arch, and
 * keeps a highlighted cell in step with the tooth and manipulation mode selected in the editor.
 * Boolean dependency properties choose the arch and one of three sets of ToothTreatInfo fields
 * (modes 1, 2 and 3). Their change callbacks call RefreshTableData, which builds the left and
 * right row lists through CreateToothData and then reselects the last cell once on the dispatcher.
 * UpdateToothTreatInfo recomputes one tooth's values in the last plan step, and the RefreshDoctor
 * methods push them into the grid. Tooth numbers 1 to 32 map to grids and columns the same way in
 * the constructor, in the selection methods and in CreateToothData.
 */
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.ViewModel;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace cyleLio.View
{
    /// <summary>
    /// ToothDataTable.xaml 的交互逻辑
    /// </summary>
    public partial class ToothDataTable : UserControl
    {
        /// <summary>
        /// Cell highlighted by SelectedDataGridCell; released when that method gets a negative
        /// tooth number.
        /// </summary>
        private DataGridCell selectedCell;
        /// <summary>
        /// Whole column of six cells highlighted by SelectedDataGridCells; replaced only when all
        /// six are found, and set to null on a negative tooth number.
        /// </summary>
        private List<DataGridCell> selectedCells;
        /// <summary>
        /// Row (0 to 5) of selectedCell, or -1 after a negative deselect.
        /// </summary>
        private int selectedRowIndex = -1;
        /// <summary>
        /// Grid that holds the most recent single-cell or column selection.
        /// </summary>
        private DataGrid selectedDataGrid;

        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(MainWindowViewModel), typeof(ToothDataTable));
        public MainWindowViewModel VM
        {
            get { return (MainWindowViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        /// <summary>
        /// Default header texts. The metadata creates this default instance once, and it is shared
        /// by every control that does not set Nums.
        /// </summary>
        public static readonly DependencyProperty NumsProperty = DependencyProperty.Register("Nums", typeof(ToothNums), typeof(ToothDataTable), new PropertyMetadata(new ToothNums { t1 = "17", t2 = "16", t3 = "15", t4 = "14", t5 = "13", t6 = "12", t7 = "11", t8 = "21" }));
        public ToothNums Nums
        {
            get { return (ToothNums)GetValue(NumsProperty); }
            set { SetValue(NumsProperty, value); }
        }

        /// <summary>
        /// Rows for the left-hand grid of whichever arch is shown. RefreshTableData always assigns
        /// a new list and never edits the old one in place.
        /// </summary>
        public static readonly DependencyProperty ToothLeftDatasProperty = DependencyProperty.Register("ToothLeftDatas", typeof(List<ToothData>), typeof(ToothDataTable));
        public List<ToothData> ToothLeftDatas
        {
            get { return (List<ToothData>)GetValue(ToothLeftDatasProperty); }
            set { SetValue(ToothLeftDatasProperty, value); }
        }

        /// <summary>
        /// Rows for the right-hand grid of the shown arch, replaced as a whole like ToothLeftDatas.
        /// </summary>
        public static readonly DependencyProperty ToothRightDatasProperty = DependencyProperty.Register("ToothRightDatas", typeof(List<ToothData>), typeof(ToothDataTable));
        public List<ToothData> ToothRightDatas
        {
            get { return (List<ToothData>)GetValue(ToothRightDatasProperty); }
            set { SetValue(ToothRightDatasProperty, value); }
        }

        /// <summary>
        /// WPF runs this callback only when the arch really changes. It rebuilds the rows in the
        /// mode now on, tested in the order design, doctor, else difference, so design wins if both
        /// of the first two flags are true. It then reselects the editor's tooth if that tooth
        /// belongs to the new arch.
        /// </summary>
        public static readonly DependencyProperty UpperIsOnProperty = DependencyProperty.Register("UpperIsOn", typeof(bool), typeof(ToothDataTable), new PropertyMetadata(true, new PropertyChangedCallback((obj, args) =>
        {
            var _this = obj as ToothDataTable;
            _this.RefreshTableData(_this.DesignIsOn ? 1 : _this.DoctorIsOn ? 2 : 3);
            _this.SelectedLastCell((bool)args.NewValue);
        })));
        public bool UpperIsOn
        {
            get { return (bool)GetValue(UpperIsOnProperty); }
            set { SetValue(UpperIsOnProperty, value); }
        }

        /// <summary>
        /// Turning the flag off does not refresh anything. The grid keeps the previous mode's rows
        /// until another mode flag becomes true.
        /// </summary>
        public static readonly DependencyProperty DesignIsOnProperty = DependencyProperty.Register("DesignIsOn", typeof(bool), typeof(ToothDataTable), new PropertyMetadata(false, new PropertyChangedCallback((obj, args) =>
        {
            var _this = obj as ToothDataTable;
            if((bool)args.NewValue)
                _this.RefreshTableData(1);
        })));
        public bool DesignIsOn
        {
            get { return (bool)GetValue(DesignIsOnProperty); }
            set { SetValue(DesignIsOnProperty, value); }
        }

        public static readonly DependencyProperty DoctorIsOnProperty = DependencyProperty.Register("DoctorIsOn", typeof(bool), typeof(ToothDataTable), new PropertyMetadata(false, new PropertyChangedCallback((obj, args)=>
        {
            var _this = obj as ToothDataTable;
            if ((bool)args.NewValue)
                _this.RefreshTableData(2);
        })));
        public bool DoctorIsOn
        {
            get { return (bool)GetValue(DoctorIsOnProperty); }
            set { SetValue(DoctorIsOnProperty, value); }
        }

        public static readonly DependencyProperty DifferenceIsOnProperty = DependencyProperty.Register("DifferenceIsOn", typeof(bool), typeof(ToothDataTable), new PropertyMetadata(false, new PropertyChangedCallback((obj, args)=>
        {
            var _this = obj as ToothDataTable;
            if ((bool)args.NewValue)
                _this.RefreshTableData(3);
        })));
        public bool DifferenceIsOn
        {
            get { return (bool)GetValue(DifferenceIsOnProperty); }
            set { SetValue(DifferenceIsOnProperty, value); }
        }

        public static readonly DependencyProperty CrownIsOnProperty = DependencyProperty.Register("CrownIsOn", typeof(bool), typeof(ToothDataTable), new PropertyMetadata(true));
        public bool CrownIsOn
        {
            get { return (bool)GetValue(CrownIsOnProperty); }
            set { SetValue(CrownIsOnProperty, value); }
        }

        /// <summary>
        /// The logic is inverted: true removes the step table and false builds it. The default true
        /// fires no callback, so nothing is added to step_table until the flag first becomes false.
        /// </summary>
        public static readonly DependencyProperty ToothMoveIsOnProperty = DependencyProperty.Register("ToothMoveIsOn", typeof(bool), typeof(ToothDataTable), new PropertyMetadata(true, new PropertyChangedCallback((obj, args) =>
        {
            var _this = obj as ToothDataTable;
            if((bool)args.NewValue)
                _this.ClearStepTable();
            else
                _this.ShowStepTable();
        })));
        public bool ToothMoveIsOn
        {
            get { return (bool)GetValue(ToothMoveIsOnProperty); }
            set { SetValue(ToothMoveIsOnProperty, value); }
        }

        #region Constructor
        /// <summary>
        /// Labels the 32 tooth columns and starts the table in mode 1. VM and the active viewport's
        /// entities are read during construction, so both must be available at this point.
        /// </summary>
        public ToothDataTable()
        {
            InitializeComponent();

            if (VM == null)
                VM = Helper.GetMainWindow().VM;

            var dg_upperL = dg_left_upper.Columns;
            var dg_upperR = dg_right_upper.Columns;
            var dg_lowerR = dg_right_lower.Columns;
            var dg_lowerL = dg_left_lower.Columns;

            // Only tooth references without a VacuolesMesh are used for the headers.
            // SingleOrDefault below throws if two of them share a number.
            var list = VM.DentureViewerVM.ActiveViewportLayout.Entities.OfType<ToothBlockReference>().Where(t => t.VacuolesMesh == null).ToList();
            for (int toothNum = 1; toothNum <= 32; toothNum++)
            {
                var toothBlockReference = list.SingleOrDefault(t => Convert.ToInt32(t.Num) == toothNum);

                DataGridColumn column;
                // Teeth 1-8 and 9-16 fill the upper grids from column 0 upward. Teeth 17-24 and
                // 25-32 fill the lower grids in reverse: 17 goes to column 7 and 24 to column 0 of
                // dg_right_lower, and 25 goes to column 7 and 32 to column 0 of dg_left_lower.
                if (toothNum <= 8)
                    column = dg_upperL[toothNum - 1];
                else if (toothNum <= 16)
                    column = dg_upperR[toothNum - 9];
                else if (toothNum <= 24)
                    column = dg_lowerR[7 - toothNum + 17];
                else
                    column = dg_lowerL[7 - toothNum + 25];

                // The number is formatted to two digits first, so 5 becomes "05" before
                // conversion. A reference to a Pontic or a Teen then overwrites the header with
                // "-".
                column.Header = Helper.ConvertToothNum(string.Format("{0:00}", toothNum));

                if (toothBlockReference != null && toothBlockReference.EntityRefed is Pontic)
                    column.Header = "-";
                if (toothBlockReference != null && toothBlockReference.EntityRefed is Teen)
                    column.Header = "-";
            }

            // Moving DesignIsOn off its default false fires its callback, which fills both grids
            // through RefreshTableData(1).
            DesignIsOn = true;
        }
        #endregion Constructor

        #region Public methods
        /// <summary>
        /// 根据牙齿 刷新DG数据
        /// </summary>
        /// <param name="tooth"></param>
        public void RefreshDoctorDataByTooth(ToothBlockReference tooth)
        {
            // The tooth is recomputed into the plan whatever mode is shown, but the grid is only
            // rebuilt while mode 2 is on.
            UpdateToothTreatInfo(tooth);

            if (DoctorIsOn)
                RefreshTableData(2);
        }

        /// <summary>
        /// 根据牙齿列表 刷新DG数据
        /// </summary>
        /// <param name="tbrList"></param>
        public void RefreshDoctorData(List<ToothBlockReference> tbrList)
        {
            // Each tooth is recomputed first, and the grid is rebuilt once at the end rather than
            // once per tooth.
            foreach (var tbr in tbrList)
            {
                UpdateToothTreatInfo(tbr);
            }
            if (DoctorIsOn)
                RefreshTableData(2);
        }

        /// <summary>
        /// Highlights one cell. The manipulation type chooses the row, and the tooth number chooses
        /// the grid and column, using the same layout as the constructor.
        /// </summary>
        public void SelectedDataGridCell(int toothNumber, ToothManipulatorType type)
        {
            // A negative toothNumber only clears the current highlight; it is how callers deselect.
            if (toothNumber < 0)
            {
                if (selectedCell != null)
                {
                    selectedCell.IsSelected = false;
                    selectedCell = null;
                    selectedRowIndex = -1;
                }
                return;
            }

            int rowIndex = -1;
            int columnIndex = -1;
            DataGrid dataGrid = null;

            // This row order matches the value getters: 0 extrusion, 1 buccal, 2 mesial, 3
            // transverse, 4 crown angulation, 5 torque, with root torque and crown tip sharing row
            // 5. Any other type leaves rowIndex at -1, and the method returns with the old
            // highlight untouched.
            switch (type)
            {
                case ToothManipulatorType.TranslationExtruOrIntru:
                    rowIndex = 0;
                    break;
                case ToothManipulatorType.TranslationBuccalOrLingual:
                    rowIndex = 1;
                    break;
                case ToothManipulatorType.TranslationMesialOrDistal:
                    rowIndex = 2;
                    break;
                case ToothManipulatorType.RotationTransverse:
                    rowIndex = 3;
                    break;
                case ToothManipulatorType.RotationCrownAngulation:
                    rowIndex = 4;
                    break;
                case ToothManipulatorType.RotationRootTorque:
                case ToothManipulatorType.RotationCrownTip:
                    rowIndex = 5;
                    break;
            }

            if (rowIndex == -1)
                return;

            // Setting UpperIsOn can rebuild the rows and call SelectedLastCell, which may re-enter
            // this method for the editor's tooth. Tooth 0 takes this branch with columnIndex -1,
            // so it switches to the upper arch and then only deselects.
            if (toothNumber < 9)
            {
                this.UpperIsOn = true;
                columnIndex = toothNumber - 1;
                dataGrid = dg_left_upper;
            }
            else if (toothNumber < 17)
            {
                this.UpperIsOn = true;
                columnIndex = toothNumber - 9;
                dataGrid = dg_right_upper;
            }
            else if (toothNumber < 25)
            {
                this.UpperIsOn = false;
                columnIndex = 7 - toothNumber + 17;
                dataGrid = dg_right_lower;
            }
            else if (toothNumber < 33)
            {
                this.UpperIsOn = false;
                columnIndex = 7 - toothNumber + 25;
                dataGrid = dg_left_lower;
            }

            // The old highlight is cleared before the range check, so a toothNumber above 32 still
            // deselects the previous cell.
            if (selectedCell != null)
                selectedCell.IsSelected = false;

            if (columnIndex == -1)
                return;

            // If no cell is found, the previous cell stays deselected but is still held in
            // selectedCell.
            var dataGridCell = GetCell(dataGrid, rowIndex, columnIndex);
            if (dataGridCell == null)
                return;

            dataGridCell.IsSelected = true;
            selectedCell = dataGridCell;
            selectedRowIndex = rowIndex;
            selectedDataGrid = dataGrid;
        }

        /// <summary>
        /// Highlights all six rows of one tooth's column. It keeps its own list, separate from
        /// SelectedDataGridCell, so the two kinds of selection are cleared independently.
        /// </summary>
        public void SelectedDataGridCells(int toothNumber)
        {
            if (toothNumber < 0)
            {
                if (this.selectedCells != null && this.selectedCells.Count > 0)
                {
                    for (int i = 0; i < this.selectedCells.Count; i++)
                    {
                        this.selectedCells[i].IsSelected = false;
                    }
                    this.selectedCells = null;
                }
                return;
            }

            DataGrid dataGrid = null;
            int columnIndex = -1;
            if (toothNumber < 9)
            {
                this.UpperIsOn = true;
                columnIndex = toothNumber - 1;
                dataGrid = this.dg_left_upper;
            }
            else if (toothNumber < 17)
            {
                this.UpperIsOn = true;
                columnIndex = toothNumber - 9;
                dataGrid = this.dg_right_upper;
            }
            else if (toothNumber < 25)
            {
                this.UpperIsOn = false;
                columnIndex = 7 - toothNumber + 17;
                dataGrid = this.dg_right_lower;
            }
            else if (toothNumber < 33)
            {
                this.UpperIsOn = false;
                columnIndex = 7 - toothNumber + 25;
                dataGrid = this.dg_left_lower;
            }

            // Only numbers above 32 leave dataGrid null here; 0 still reaches the grid, with
            // columnIndex -1.
            if (dataGrid == null)
                return;

            // In Single mode a grid keeps only one selected cell, so the grid is switched to
            // Extended before the six cells are marked. It is not switched back here.
            if (dataGrid.SelectionMode == DataGridSelectionMode.Single)
                dataGrid.SelectionMode = DataGridSelectionMode.Extended;

            // The old cells are deselected, but the list itself is kept until it is replaced
            // below.
            if (this.selectedCells != null)
            {
                for (int i = 0; i < this.selectedCells.Count; i++)
                {
                    this.selectedCells[i].IsSelected = false;
                }
            }

            if (columnIndex == -1)
                return;

            List<DataGridCell> list = new List<DataGridCell>();
            // Rows 0 to 5 are the six rows RefreshTableData builds for each grid. If any cell is
            // missing the method returns early, so selectedCells and selectedDataGrid change only
            // when all six were marked.
            for (int i = 0; i < 6; i++)
            {
                DataGridCell dataGridCell = this.GetCell(dataGrid, i, columnIndex);
                if (dataGridCell == null)
                    return;

                dataGridCell.IsSelected = true;
                list.Add(dataGridCell);
            }
            this.selectedCells = list;
            this.selectedDataGrid = dataGrid;
        }

        /// <summary>
        /// </summary>
        /// <param name="IsUpper">True:大颌 False:小颌</param>
        public void SelectedLastCell(bool IsUpper)
        {
            // Reselects the editor's selected tooth in the current manipulation mode, but only
            // when the tooth belongs to the given arch. Upper means numbers below 17 and lower
            // means 17 and above, so tooth 20 is skipped while IsUpper is true. Nothing happens
            // when no tooth is selected.
            var tooth = VM.DentureCompositeEditorVM.SelectedTooth;

            if (tooth == null)
                return;

            var type = VM.DentureCompositeEditorVM.ToothManipulatingMode;

            int selectedNum = Convert.ToInt32(tooth.Num);

            if (selectedNum < 17 && IsUpper)
            {
                SelectedDataGridCell(selectedNum, type);
            }

            if (selectedNum >= 17 && !IsUpper)
            {
                SelectedDataGridCell(selectedNum, type);
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Recomputes one tooth's six movement values in the last plan step. The values measure the
        /// move from the tooth's frame after the first step to its current frame, both expressed in
        /// the first-step frame.
        /// </summary>
        private void UpdateToothTreatInfo(ToothBlockReference tooth)
        {
            if (tooth == null)
                return;

            // The first step supplies each tooth's starting transform. Values are written only
            // when the last step is a DentalTreatmentStep with IsDoctorKey set.
            var RawStep = VM.DentureViewerVM.Plan.Steps.First();
            var step = VM.DentureViewerVM.Plan.Steps.Last();
            var RawStepMoveDic = RawStep.GetTransInfoDictionaryWithDent(VM.DentureViewerVM.Plan.Denture);

            if (!(step is DentalTreatmentStep) || !(step as DentalTreatmentStep).IsDoctorKey)
                return;

            // toothIndex, the tooth number minus one, indexes both the plan's tooth list and
            // TreatInfos, so both must be ordered by tooth number.
            int toothIndex = Convert.ToInt32(tooth.EntityRefed.Num) - 1;
            var tooth2 = VM.DentureViewerVM.Plan.Denture.Teeth.ToList()[toothIndex];

            // Clones of the tooth entity's current origin and its buccal, distal and extrusion
            // vectors form selectedAxis.
            var Position = tooth.EntityRefed.Position.Clone() as Point3D;
            var BuccalVector = tooth.EntityRefed.BuccalVector.Clone() as Vector3D;
            var DistalVector = tooth.EntityRefed.DistalVector.Clone() as Vector3D;
            var ExtrusionVector = tooth.EntityRefed.ExtrusionVector.Clone() as Vector3D;

            var selectedAxis = new LocalAxis(Position.Clone() as Point3D, BuccalVector.Clone() as Vector3D,
                    DistalVector.Clone() as Vector3D, ExtrusionVector.Clone() as Vector3D);

            // RawMove is the first step's transform for this tooth, found by the Id of the plan's
            // tooth.
            var RawMove = RawStepMoveDic.Where(t => t.Key.Equals(tooth2.Id)).SingleOrDefault().Value;

            var Position2 = tooth2.Position.Clone() as Point3D;
            var BuccalVector2 = tooth2.BuccalVector.Clone() as Vector3D;
            var DistalVector2 = tooth2.DistalVector.Clone() as Vector3D;
            var ExtrusionVector2 = tooth2.ExtrusionVector.Clone() as Vector3D;

            // Applying RawMove to clones of the plan tooth's frame gives rawAxis, the tooth's
            // frame as placed by the first step.
            Position2.TransformBy(RawMove);
            BuccalVector2.TransformBy(RawMove);
            DistalVector2.TransformBy(RawMove);
            ExtrusionVector2.TransformBy(RawMove);

            var rawAxis = new LocalAxis(Position2.Clone() as Point3D, BuccalVector2.Clone() as Vector3D,
                DistalVector2.Clone() as Vector3D, ExtrusionVector2.Clone() as Vector3D);

            // The origin shift is taken in global coordinates and then expressed in rawAxis. Its
            // X, Y and Z are stored below as the buccal, mesial and extrusion deltas.
            Vector3D translation = new Vector3D(selectedAxis.O.X - rawAxis.O.X, selectedAxis.O.Y - rawAxis.O.Y, selectedAxis.O.Z - rawAxis.O.Z);
            Vector3D translationLocal = rawAxis.GlobalToLocal(translation);

            double xAngle, yAngle, zAngle;
            // The current axes are rewritten in rawAxis coordinates, which gives the relative
            // rotation. The helper returns three angles in radians, which are converted with
            // Helper.rad2Deg below.
            Helper.GetQuaternionFromAixs(new LocalAxis(new Point3D(), rawAxis.GlobalToLocal(selectedAxis.xAxis), rawAxis.GlobalToLocal(selectedAxis.yAxis), rawAxis.GlobalToLocal(selectedAxis.zAxis)), out xAngle, out yAngle, out zAngle);

            // Magnitudes below Helper.MinDoubleValue are stored as exactly 0, which
            // CreateToothData shows as "*".
            step.TreatInfos[toothIndex].TranslationBuccalDelta = Math.Abs(translationLocal.X) < Helper.MinDoubleValue ? 0 : translationLocal.X;
            step.TreatInfos[toothIndex].TranslationMesialDelta = Math.Abs(translationLocal.Y) < Helper.MinDoubleValue ? 0 : translationLocal.Y;
            step.TreatInfos[toothIndex].TranslationExtrusionDelta = Math.Abs(translationLocal.Z) < Helper.MinDoubleValue ? 0 : translationLocal.Z;

            // yAngle feeds the transverse value, xAngle the crown-axis value and zAngle the torque
            // value. Magnitudes over 180 are folded to 360 minus the magnitude, so 350 and -350
            // both become 10; the sign is set again further down.
            var traverseAngle = yAngle * Helper.rad2Deg;
            step.TreatInfos[toothIndex].RotationTraverseAngle = Math.Abs(traverseAngle) < Helper.MinDoubleValue ? 0 : traverseAngle;
            if (Math.Abs(step.TreatInfos[toothIndex].RotationTraverseAngle) > 180)
                step.TreatInfos[toothIndex].RotationTraverseAngle = 360 - Math.Abs(step.TreatInfos[toothIndex].RotationTraverseAngle);

            var crownAngle = xAngle * Helper.rad2Deg;
            step.TreatInfos[toothIndex].RotationCrownAxisAngle = Math.Abs(crownAngle) < Helper.MinDoubleValue ? 0 : crownAngle;
            if (Math.Abs(step.TreatInfos[toothIndex].RotationCrownAxisAngle) > 180)
                step.TreatInfos[toothIndex].RotationCrownAxisAngle = 360 - Math.Abs(step.TreatInfos[toothIndex].RotationCrownAxisAngle);

            var torqueAngle = zAngle * Helper.rad2Deg;
            step.TreatInfos[toothIndex].OverturnRootTorqueAngle = Math.Abs(torqueAngle) < Helper.MinDoubleValue ? 0 : torqueAngle;
            // Torque is folded twice. First, a magnitude over 90 becomes 180 minus it, so 120
            // gives 60 and 170 gives 10. The 180 check then only changes results below -180, which
            // need a starting magnitude above 360.
            if (Math.Abs(step.TreatInfos[toothIndex].OverturnRootTorqueAngle) > 90)
                step.TreatInfos[toothIndex].OverturnRootTorqueAngle = 180 - Math.Abs(step.TreatInfos[toothIndex].OverturnRootTorqueAngle);
            if (Math.Abs(step.TreatInfos[toothIndex].OverturnRootTorqueAngle) > 180)
                step.TreatInfos[toothIndex].OverturnRootTorqueAngle = 360 - Math.Abs(step.TreatInfos[toothIndex].OverturnRootTorqueAngle);

            bool moveExtru, moveMeDi, moveBu, rotateTr, rotateCA, rotateRT;
            // The helpers compare the two frames for this tooth number and return a flag for each
            // value. The blocks below use these flags to set each sign, whatever sign was computed
            // above.
            Helper.SingleToothMoveDirection(Convert.ToInt32(tooth2.Num), rawAxis, selectedAxis, out moveExtru, out moveMeDi, out moveBu);
            Helper.SingleToothRotateDirection(Convert.ToInt32(tooth2.Num), rawAxis, selectedAxis, out rotateTr, out rotateCA, out rotateRT);

            // For the five translation, transverse and crown-axis values, a true flag makes the
            // value non-negative and a false flag makes it non-positive. For example, a buccal
            // delta of -0.4 with moveBu true becomes 0.4.
            if (moveExtru ? step.TreatInfos[toothIndex].TranslationExtrusionDelta < 0 : step.TreatInfos[toothIndex].TranslationExtrusionDelta > 0)
                step.TreatInfos[toothIndex].TranslationExtrusionDelta *= -1;

            if (moveMeDi ? step.TreatInfos[toothIndex].TranslationMesialDelta < 0 : step.TreatInfos[toothIndex].TranslationMesialDelta > 0)
                step.TreatInfos[toothIndex].TranslationMesialDelta *= -1;

            if (moveBu ? step.TreatInfos[toothIndex].TranslationBuccalDelta < 0 : step.TreatInfos[toothIndex].TranslationBuccalDelta > 0)
                step.TreatInfos[toothIndex].TranslationBuccalDelta *= -1;

            if (rotateTr ? step.TreatInfos[toothIndex].RotationTraverseAngle < 0 : step.TreatInfos[toothIndex].RotationTraverseAngle > 0)
                step.TreatInfos[toothIndex].RotationTraverseAngle *= -1;

            if (rotateCA ? step.TreatInfos[toothIndex].RotationCrownAxisAngle < 0 : step.TreatInfos[toothIndex].RotationCrownAxisAngle > 0)
                step.TreatInfos[toothIndex].RotationCrownAxisAngle *= -1;

            // Torque follows the opposite rule: a true rotateRT makes the angle non-positive, so 5
            // becomes -5.
            if (rotateRT ? step.TreatInfos[toothIndex].OverturnRootTorqueAngle > 0 : step.TreatInfos[toothIndex].OverturnRootTorqueAngle < 0)
                step.TreatInfos[toothIndex].OverturnRootTorqueAngle *= -1;
        }

        /// <summary>
        /// Rebuilds both grids of the shown arch for mode 1, 2 or 3, then schedules a one-shot
        /// reselection. Exceptions go to Helper.ExceptionHandle and are not rethrown, unlike the
        /// other private methods here.
        /// </summary>
        private void RefreshTableData(int funout_type)
        {
            try
            {
                for (int i = 1; i < 3; i++)
                {
                    List<ToothData> list = new List<ToothData>();
                    // The upper arch uses quadrants 1 and 2, and the lower arch uses 3 and 4. On
                    // the upper arch quadrant 1 fills the left list and quadrant 2 the right; on
                    // the lower arch quadrant 3 fills the right list and quadrant 4 the left.
                    int quadrant = this.UpperIsOn ? i : i + 2;
                    // One row for each value kind h, from 0 to 5.
                    for (int h = 0; h < 6; h++)
                    {
                        list.Add(this.CreateToothData(h, quadrant, funout_type));
                    }

                    if (this.UpperIsOn)
                    {
                        if (i % 2 == 1)
                        {
                            // Each property passes through null before taking the new list, so
                            // anything bound to it sees two changes per refresh.
                            this.ToothLeftDatas = null;
                            this.ToothLeftDatas = list;
                        }
                        else
                        {
                            this.ToothRightDatas = null;
                            this.ToothRightDatas = list;
                        }
                    }
                    else
                    {
                        if (i % 2 == 1)
                        {
                            this.ToothRightDatas = null;
                            this.ToothRightDatas = list;
                        }
                        else
                        {
                            this.ToothLeftDatas = null;
                            this.ToothLeftDatas = list;
                        }
                    }
                }

                // The timer ticks on the UI thread after this refresh has returned and stops
                // itself on its first tick, so SelectedLastCell runs exactly once. The interval is
                // 300 ticks of 100 ns, that is 30 microseconds.
                var timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(300L);
                timer.Tick += (sender, e) =>
                {
                    this.SelectedLastCell(this.UpperIsOn);
                    timer.Stop();
                };
                timer.Start();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Builds one row: the text for value kind h for the eight teeth of a quadrant, read from
        /// the last step of VM.Plan.
        /// </summary>
        private ToothData CreateToothData(int h, int quadrant, int funout_type)
        {
            try
            {
                // The quadrant covers tooth numbers (quadrant-1)*8+1 to quadrant*8; for quadrant = 3 that is
                // 17 to 24.
                int i = (quadrant - 1) * 8 + 1;
                int lastToothNumber = quadrant * 8;
                string positiveSuffix = string.Empty;
                string negativeSuffix = string.Empty;
                GetDirectionTexts(h, out positiveSuffix, out negativeSuffix);
                ToothData toothData = new ToothData();
                List<ToothBase> list = VM.DentureViewerVM.Plan.Denture.Teeth.ToList();
                for (int j = i; j <= lastToothNumber; j++)
                {
                    // s is the tooth's position within its quadrant, from 1 to 8, reversed on the
                    // lower arch. Tooth 17 gives 1 and then 9 - 1 = 8, so it fills txt8, while
                    // tooth 24 fills txt1, mirroring the constructor's reversed columns.
                    int s = j;
                    while (s > 8)
                        s -= 8;
                    if (quadrant > 2)
                        s = 9 - s;

                    // TreatInfos is read before the missing check, so the last step needs an entry
                    // for every tooth number, even for missing teeth.
                    ToothTreatInfo treatInfo = VM.Plan.Steps.Last().TreatInfos[j - 1];
                    double data = 0d;
                    bool isMissing = false;
                    // A null entry in the plan's tooth list marks a missing tooth, which is shown
                    // as an empty cell. A mode other than 1 to 3 leaves data at 0.
                    if (list[j - 1] == null)
                    {
                        isMissing = true;
                    }
                    else
                    {
                        switch (funout_type)
                        {
                            case 1:
                                data = GetDesignedValue(treatInfo, h);
                                break;
                            case 2:
                                data = GetMovementValue(treatInfo, h);
                                break;
                            case 3:
                                data = GetDifferenceValue(treatInfo, h);
                                break;
                        }
                    }

                    // Values are rounded to one decimal and shown unsigned, with the sign choosing
                    // the suffix. So 1.26 gives "1.3" plus the positive text, -0.75 gives "0.8"
                    // plus the negative text, and 0.04 rounds to 0 and shows "*".
                    data = Math.Round(data, 1);
                    string value = string.Format("{0}", Math.Abs(data));
                    string cellText = isMissing ? string.Empty : data == 0 ? "*" : data > 0 ? string.Format("{0}{1}", value, positiveSuffix) : string.Format("{0}{1}", value, negativeSuffix);

                    switch (s)
                    {
                        case 1:
                            toothData.txt1 = cellText;
                            break;
                        case 2:
                            toothData.txt2 = cellText;
                            break;
                        case 3:
                            toothData.txt3 = cellText;
                            break;
                        case 4:
                            toothData.txt4 = cellText;
                            break;
                        case 5:
                            toothData.txt5 = cellText;
                            break;
                        case 6:
                            toothData.txt6 = cellText;
                            break;
                        case 7:
                            toothData.txt7 = cellText;
                            break;
                        case 8:
                            toothData.txt8 = cellText;
                            break;
                    }
                }
                return toothData;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        /// <summary>
        /// 获取设计数值
        /// </summary>
        /// <param name="treatInfo"></param>
        /// <param name="rowType"></param>
        /// <returns></returns>
        private double GetDesignedValue(ToothTreatInfo treatInfo, int rowType)
        {
            try
            {
                // Value kinds 0 to 5 follow the row order used by SelectedDataGridCell and
                // GetDirectionTexts; any other kind gives 0.
                switch (rowType)
                {
                    case 0:
                        return treatInfo.TranslationExtrusionDeltaDesigned;
                    case 1:
                        return treatInfo.TranslationBuccalDeltaDesigned;
                    case 2:
                        return treatInfo.TranslationMesialDeltaDesigned;
                    case 3:
                        return treatInfo.RotationTraverseAnleDesigned;
                    case 4:
                        return treatInfo.RotationCrownAxisAngleDesigned;
                    case 5:
                        return treatInfo.OverturnRootTorqueAngleDesigned;
                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        /// <summary>
        /// 获取运动数据
        /// </summary>
        /// <param name="toothTreatInfo"></param>
        /// <param name="rowType"></param>
        /// <returns></returns>
        private double GetMovementValue(ToothTreatInfo toothTreatInfo, int rowType)
        {
            try
            {
                // Same row order as GetDesignedValue; these are the fields UpdateToothTreatInfo
                // writes.
                switch (rowType)
                {
                    case 0:
                        return toothTreatInfo.TranslationExtrusionDelta;
                    case 1:
                        return toothTreatInfo.TranslationBuccalDelta;
                    case 2:
                        return toothTreatInfo.TranslationMesialDelta;
                    case 3:
                        return toothTreatInfo.RotationTraverseAngle;
                    case 4:
                        return toothTreatInfo.RotationCrownAxisAngle;
                    case 5:
                        return toothTreatInfo.OverturnRootTorqueAngle;

                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        /// <summary>
        /// 获取差异数据
        /// </summary>
        /// <param name="treatInfo"></param>
        /// <param name="rowType"></param>
        /// <returns></returns>
        private double GetDifferenceValue(ToothTreatInfo treatInfo, int rowType)
        {
            try
            {
                // Same row order as GetDesignedValue, read from the fields whose names end in
                // Differ.
                switch (rowType)
                {
                    case 0:
                        return treatInfo.TranslationExtrusionDiffer;
                    case 1:
                        return treatInfo.TranslationBuccalDiffer;
                    case 2:
                        return treatInfo.TranslationMesialDiffer;
                    case 3:
                        return treatInfo.RotationTraverseAngleDiffer;
                    case 4:
                        return treatInfo.RotationCrownAxisAngleDiffer;
                    case 5:
                        return treatInfo.OverturnRootTorqueAngleDiffer;
                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Gives the pair of texts placed after positive and after negative values of each value
        /// kind. Kinds 3 and 4 share one pair, and any other kind gets empty texts.
        /// </summary>
        private void GetDirectionTexts(int rowType, out string positiveText, out string negativeText)
        {
            try
            {
                positiveText = negativeText = string.Empty;
                switch (rowType)
                {
                    case 0:
                        positiveText = "牙移量";
                        negativeText = "(mm)";
                        break;
                    case 1:
                        positiveText = "冠颊舌移量";
                        negativeText = "(mm)";
                        break;
                    case 2:
                        positiveText = "冠近远中移量";
                        negativeText = "(mm)";
                        break;
                    case 3:
                    case 4:
                        positiveText = "冠近中远移";
                        negativeText = "旋转(°)";
                        break;
                    case 5:
                        positiveText = "牙根扭矩";
                        negativeText = "(°)";
                        break;
                    default:
                        positiveText = string.Empty;
                        negativeText = string.Empty;
                        break;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }

        }

        /// <summary>
        /// Replaces step_table's content with a new StageTreatInfoView over the play bar plan's
        /// steps. The view's step index and the play bar's are kept in step both ways: the handler
        /// writes view changes into the play bar, and the binding carries play bar changes back.
        /// </summary>
        private void ShowStepTable()
        {
            try
            {
                if (VM == null)
                    VM = Helper.GetMainWindow().VM;

                this.step_table.Children.Clear();
                Binding binding = new Binding();
                binding.Path = new PropertyPath("CurrentStepIndex");
                binding.Source = VM.PlayBarVM;
                var viewFindThree = new StageTreatInfoView()
                {
                    DentalSteps = VM.PlayBarVM.Plan.Steps,
                };
                viewFindThree.CurrentStepIndexChanged += new RoutedPropertyChangedEventHandler<int>(OnStageCurrentStepIndexChanged);
                // The binding reads the play bar's CurrentStepIndex, which the handler above writes.
                viewFindThree.SetBinding(StageTreatInfoView.CurrentStepIndexProperty, binding);
                this.step_table.Children.Add(viewFindThree);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        /// <summary>
        /// Forwards the view's new step index to the play bar view model.
        /// </summary>
        private void OnStageCurrentStepIndexChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            VM.PlayBarVM.CurrentStepIndex = e.NewValue;
        }

        /// <summary>
        /// Called when ToothMoveIsOn becomes true; removes every child of step_table, including a
        /// view added by ShowStepTable.
        /// </summary>
        private void ClearStepTable()
        {
            try
            {
                this.step_table.Children.Clear();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Returns the cell container for a row and column, or null when the row, its cells
        /// presenter or the cell cannot be found. Callers treat null as nothing to select.
        /// </summary>
        private DataGridCell GetCell(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            var dataGridRow = this.GetRow(dataGrid, rowIndex);
            if (dataGridRow == null)
                return null;

            var dataGridCellsPresenter = FindVisualChild<DataGridCellsPresenter>(dataGridRow);
            if (dataGridCellsPresenter == null)
                return null;

            // Cells may not be generated yet, so a null container is tried once more after the row
            // and column are scrolled into view.
            var dataGridCell = (DataGridCell)dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);

            if (dataGridCell == null)
            {
                dataGrid.ScrollIntoView(dataGridRow, dataGrid.Columns[columnIndex]);
                dataGridCell = (DataGridCell)dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            }
            return dataGridCell;
        }
        /// <summary>
        /// Gets the row container. If it was not generated, the method forces a layout pass,
        /// scrolls the item into view and tries again. rowIndex must be within dataGrid.Items,
        /// because the indexer throws otherwise.
        /// </summary>
        private DataGridRow GetRow(DataGrid dataGrid, int rowIndex)
        {
            var dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (dataGridRow == null)
            {
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
                dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return dataGridRow;
        }

        /// <summary>
        /// Searches the visual tree depth-first in child order, testing each child before its own
        /// descendants, and returns the first match or null. parent must be a DependencyObject and
        /// every child a Visual, or the casts throw.
        /// </summary>
        private static T FindVisualChild<T>(Object parent) where T : Visual
        {
            T result = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount((DependencyObject)parent);
            for (int index = 0; index < childrenCount; index++)
            {
                Visual visual = (Visual)VisualTreeHelper.GetChild((DependencyObject)parent, index);
                result = (visual as T);
                if (result == null)
                {
                    result = FindVisualChild<T>(visual);
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
        #endregion Private methods
    }
}
