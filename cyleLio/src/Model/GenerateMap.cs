/*
 * Builds a gingiva texture bitmap from a list of tooth widths. Four image paths are loaded from
 * the application package. Each "Half" image is repeated four times. The images, in path order, go
 * to BitmapUtility.GenerateBitmap together with the width list and its fifth entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Resources;
using System.IO;
using cymeTo.Core;
using System.Windows.Controls;
using System.Linq;
using System.Drawing;
using cymeTo.Presentation.Utilities;

namespace cyleLio.Model
{
    public class GenerateMap
    {
        /// <summary>
        /// 从嵌入的资源文件中获取名字集合
        /// </summary>
        /// <returns></returns>
        public static List<string> GetBitmapNames()
        {
            // The order matters because ConvertToBitmaps keeps it: the result is Half1 four times,
            // Half2 four times, then Mesial and Mesial_2, ten bitmaps in all.
            return new List<string>()
            {
                "/Resources/Images/Gingiva/Half1.png","/Resources/Images/Gingiva/Half2.png",
                "/Resources/Images/Gingiva/Mesial.png","/Resources/Images/Gingiva/Mesial_2.png",
            };
        }

        /// <summary>
        /// 从ToothWidthSet数据源生成齿龈贴图
        /// </summary>
        /// <param name="ToothWidthSet"></param>
        /// <returns></returns>
        public static Bitmap GenerateGingivaMap(List<double> ToothWidthSet)
        {
            List<Bitmap> bms = ConvertToBitmaps(4, GetBitmapNames());

            // ToothWidthSet must hold at least five widths, or indexing [4] throws
            // ArgumentOutOfRangeException.
            return BitmapUtility.GenerateBitmap(ToothWidthSet, bms, ToothWidthSet[4], null);
        }

        /// <summary>
        /// 将名字集合转换为位图集合，最后的参数是需要填充的数量
        /// </summary>
        /// <param name="pics"></param>
        /// <param name="paddingCount"></param>
        /// <returns></returns>
        private static List<Bitmap> ConvertToBitmaps(int paddingCount, List<string> pics)
        {
            List<Bitmap> bms = new List<Bitmap>();
            for (int i = 0; i < pics.Count; i++)
            {
                string ic = pics[i];
                Bitmap bm = LoadBitmap(ic);
                // The match is case-sensitive, so only names containing exactly "Half" are
                // repeated.
                if (ic.Contains("Half") == true)
                {
                    // The repeat count is paddingCount, so each Half tile is added that many times.
                    int length = paddingCount;
                    for (int j = 0; j < length; j++)
                    {
                        // The same Bitmap instance is added each time, not a copy, so disposing
                        // one entry disposes all of its repeats.
                        bms.Add(bm);
                    }
                }
                else
                {
                    bms.Add(bm);
                }
            }
            return bms;
        }

        /// <summary>
        /// 从嵌入资源获取指定名字的位图对象
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static Bitmap LoadBitmap(string name)
        {
            return new Bitmap(Application.GetResourceStream(new Uri("pack://application:,,," + name, UriKind.RelativeOrAbsolute)).Stream);
        }
    }
}
