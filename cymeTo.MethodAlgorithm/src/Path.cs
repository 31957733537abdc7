/*
 * Node with an integer value, a list of child Path objects and an iterator field. The == and !=
 * operators compare only value, so distinct nodes with equal values count as equal and their lists
 * are ignored, while Equals and GetHashCode still use references.
 */
using System.Collections.Generic;

namespace cymeTo.MethodAlgorithm
{
    public class Path
    {
        public int value;
        public List<Path> path;
        public int iterator;

        /// <summary>
        /// 重载==运算符
        /// </summary>
        /// <param name="path1">状态1</param>
        /// <param name="path2">状态2</param>
        /// <returns>bool</returns>
        public static bool operator ==(Path path1, Path path2)
        {
            if (path1.value == path2.value)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 重载!=运算符
        /// </summary>
        /// <param name="path1">状态1</param>
        /// <param name="path2">状态2</param>
        /// <returns>bool</returns>
        public static bool operator !=(Path path1, Path path2)
        {
            if (path1.value != path2.value)
            {
                return true;
            }

            return false;
        }
    }
}
