using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace cymeTo.DynamicGingival
{
    /// <summary>
    /// Keys are gum numbers such as F33. Item1 of each tuple holds the shape with gum and Item2 the
    /// shape without gum.
    /// </summary>
    public interface IGingivaReader
    {
        /// <summary>
        /// 基于本地文件读取牙龈
        /// </summary>
        /// <returns>
        /// Dictionary<string, Tuple<Entity, Entity>>
        /// string为牙龈的编号(F33)
        /// Tuple<Entity, Entity>.item1有牙龈，Tuple<Entity, Entity>.item2为没有牙龈
        /// </returns>
        Dictionary<string, System.Tuple<Entity, Entity>> GingivaReaderFromLocalFile(string fileName);
    }
    /// <summary>
    /// The dictionary uses the same key and tuple layout that the reader returns. The method
    /// returns false when the export fails.
    /// </summary>
    public interface IGingivaWriter
    {
        /// <summary>
        /// 基于本地文件形式写入牙龈
        /// </summary>
        /// <param name="gingivaDic">
        /// Dictionary<string, Tuple<Entity, Entity>>
        /// <remarks>
        /// string为牙龈的编号(F33)，Tuple<Entity, Entity>.item1有牙龈，Tuple<Entity, Entity>.item2为没有牙龈
        /// </remarks>
        /// </param>
        /// <returns>
        /// 是否导出成功
        /// <list type="number">
        /// <item>Item One = true 成功</item>
        /// <item>Item Two = false 失败</item>
        /// </list>
        /// </returns>
        bool GingivaWriterToLocalFile(string fileName, Dictionary<string, System.Tuple<Entity, Entity>> gingivaDic);
    }
}
