using devDept.Eyeshot.Entities;

namespace cyleLio.Model
{
    /// <summary>
    /// 带有名称的实体
    /// </summary>
    public class NamedEntity
    {
        /// <summary>
        /// 实体名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 实体
        /// </summary>
        public Entity Entity { get; set; }

        /// <summary>
        /// Both values are stored as given; neither name nor entity is checked, so either may be
        /// null.
        /// </summary>
        public NamedEntity(string name, Entity entity)
        {
            Name = name;
            Entity = entity;
        }
    }
}
