/*
 * Input-side form of IOData; it adds nothing and inherits every list already created.
 */
using devDept.Geometry;
using cymeTo.MethodAlgorithm.Models;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// 输入数据
    /// 仅用于进出算法器
    /// </summary>
    public class InputData: IOData
    {
        public InputData() : base() {

        }
         
        
    }
}
