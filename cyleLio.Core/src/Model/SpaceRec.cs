/*
 * Holds the spaces found for one step: a threshold, a step index, a list of SpaceInfo entries and
 * an IPRPositionAltered flag. DeepClone copies the threshold and index and clones each SpaceInfo
 * through SpaceInfo.DeepClone. The copy's entries can then be edited without changing the
 * original's.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// 间隙识别结果
    /// </summary>
    public class SpaceRec
    {
        /// <summary>
        /// Whether the IPR position of this record was altered (space.json).
        /// </summary>
        public bool IPRPositionAltered { get; set; }


        /// <summary>
        /// 阈值
        /// </summary>
        private double threshold;

        /// <summary>
        /// 阈值
        /// </summary>
        public double Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }
        /// <summary>
        /// 步骤ID
        /// </summary>
        private int stepIndex;

        /// <summary>
        /// 步骤ID
        /// </summary>
        public int StepIndex
        {
            get { return stepIndex; }
            set { stepIndex = value; }
        }

        /// <summary>
        /// 间隙信息集合
        /// </summary>
        private List<SpaceInfo> spaceInfos;

        /// <summary>
        /// 间隙信息集合
        /// </summary>
        public List<SpaceInfo> SpaceInfos
        {
            get { return this.spaceInfos; }
            set { this.spaceInfos = value; }
        }

        /// <summary>
        /// 因为要修改间隙信息集合，所以需要深拷贝
        /// </summary>
        /// <returns></returns>
        public SpaceRec DeepClone()
        {
            try
            {
                // IPRPositionAltered is not copied, so the clone starts with it false.
                var temp = new SpaceRec();
                temp.Threshold = this.Threshold;
                temp.StepIndex = this.StepIndex;
                
                // A null list stays null on the clone rather than becoming empty, while an empty
                // list gives a new empty list.
                if (this.SpaceInfos != null)
                {
                    temp.SpaceInfos = new List<SpaceInfo>();
                    // Entries are cloned in order. One with a null tooth number throws inside
                    // SpaceInfo.DeepClone, and the exception reaches the catch below.
                    this.SpaceInfos.ForEach(item => { temp.SpaceInfos.Add(item.DeepClone()); });
                }

                return temp;
            }
            catch (System.Exception ex)
            {            	
                // Stops in an attached debugger, then throws the exception on to the caller, so no
                // partly built clone is returned.
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
    }
}
