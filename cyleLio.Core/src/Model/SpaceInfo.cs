/*
 * Holds the space value between two adjacent teeth named by ToothOneNum and ToothTwoNum. SpaceRec
 * keeps a list of these and copies each through DeepClone, so one space can be edited on the copy
 * alone.
 */
using System.Diagnostics;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// 间隙隙丝弓信息
    /// </summary>
    public class SpaceInfo
    {
        /// <summary>
        /// 相邻牙齿Num
        /// </summary>
        private string toothOneNum;

        /// <summary>
        /// 相邻牙齿Num
        /// </summary>
        public string ToothOneNum
        {
            get { return toothOneNum; }
            set { toothOneNum = value; }
        }
        /// <summary>
        /// 相邻牙齿Num
        /// </summary>
        private string toothTwoNum;

        /// <summary>
        /// 相邻牙齿Num
        /// </summary>
        public string ToothTwoNum
        {
            get { return toothTwoNum; }
            set { toothTwoNum = value; }
        }

        /// <summary>
        /// 间隙值
        /// </summary>
        private double spaceValue;

        /// <summary>
        /// 间隙值
        /// </summary>
        public double SpaceValue
        {
            get { return spaceValue; }
            set { spaceValue = value; }
        }

        /// <summary>
        /// 因为要修改单个间隙，所以需要深拷贝
        /// </summary>
        /// <returns></returns>
        public SpaceInfo DeepClone()
        {
            try
            {
                // Both tooth numbers must be non-null, since Clone is called on them; a null one
                // throws NullReferenceException inside the try.
                return new SpaceInfo
                {
                    ToothOneNum = this.ToothOneNum.Clone() as string,
                    ToothTwoNum = this.ToothTwoNum.Clone() as string,
                    SpaceValue = this.SpaceValue
                };
            }
            catch (System.Exception ex)
            {            	
                // Stops in an attached debugger first, then throws the exception on to the caller.
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
           
        }
    }
}
