// Stand-in for Eyeshot (devDept.Eyeshot), a commercial CAD control that no registry serves.
// Scene collections: entities, block definitions, layers and materials, kept as plain data.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>The entities of a scene or of a block.</summary>
    public class EntityList : List<Entity>
    {
        // The scene's blocks and layers (set by the viewport; kept apart from the WPF control so
        // that entity code runs where WPF is missing).
        internal BlockDictionary OwnerBlocks { get; set; }
        internal LayerKeyedCollection OwnerLayers { get; set; }

        public new void Add(Entity entity)
        {
            Attach(entity);
            base.Add(entity);
        }

        public void Add(Entity entity, string layerName)
        {
            entity.LayerName = layerName;
            if (OwnerLayers != null)
            {
                int i = OwnerLayers.IndexOf(layerName);
                if (i >= 0) entity.LayerIndex = i;
            }
            Add(entity);
        }

        public void Add(Entity entity, int layerIndex)
        {
            entity.LayerIndex = layerIndex;
            if (OwnerLayers != null && layerIndex >= 0 && layerIndex < OwnerLayers.Count) entity.LayerName = OwnerLayers[layerIndex].Name;
            Add(entity);
        }

        public void Add(Entity entity, int layerIndex, Color color)
        {
            entity.Color = color;
            entity.ColorMethod = colorMethodType.byEntity;
            Add(entity, layerIndex);
        }

        public new void AddRange(IEnumerable<Entity> entities)
        {
            foreach (var e in entities.ToList()) Add(e);
        }

        public void AddRange(IEnumerable<Entity> entities, string layerName)
        {
            foreach (var e in entities.ToList()) Add(e, layerName);
        }

        private void Attach(Entity entity)
        {
            var br = entity as BlockReference;
            if (br != null && OwnerBlocks != null) br.OwnerBlocks = OwnerBlocks;
            // An entity added without a layer goes on the layer at its index (the first, "Default").
            if (entity.LayerName == null && OwnerLayers != null && entity.LayerIndex >= 0 && entity.LayerIndex < OwnerLayers.Count)
                entity.LayerName = OwnerLayers[entity.LayerIndex].Name;
        }

        /// <summary>Regenerates every entity (derived data is kept current here, so this only marks them).</summary>
        public void Regen()
        {
            foreach (var e in this) e.Regen(0.1);
        }
    }

    public class Block
    {
        public EntityList Entities { get; } = new EntityList();
    }

    /// <summary>Block definitions by name.</summary>
    public class BlockDictionary : Dictionary<string, Block>
    {
        public new void Add(string name, Block block) { base[name] = block; }
    }

    public class Layer
    {
        public Layer(string name) { Name = name; }
        public Layer(string name, Color color) { Name = name; Color = color; }

        public string Name { get; set; }
        public Color Color { get; set; } = Color.Black;
        public bool Visible { get; set; } = true;
    }

    /// <summary>Layers, reachable by index or by (case-insensitive) name; index 0 is the default layer.</summary>
    public class LayerKeyedCollection : Collection<Layer>
    {
        public LayerKeyedCollection() { Add(new Layer("Default")); }

        public Layer this[string name] { get { int i = IndexOf(name); return i < 0 ? null : this[i]; } }

        public int IndexOf(string name)
        {
            for (int i = 0; i < Count; i++)
                if (string.Equals(this[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        public new int Add(Layer layer)
        {
            int i = IndexOf(layer.Name);
            if (i >= 0) return i;
            base.Add(layer);
            return Count - 1;
        }

        public int Add(string name) { return Add(new Layer(name)); }
        public int Add(string name, Color color) { return Add(new Layer(name, color)); }

        public bool Remove(string name)
        {
            int i = IndexOf(name);
            if (i <= 0) return false;
            RemoveAt(i);
            return true;
        }

        public void TurnOn(string name) { var l = this[name]; if (l != null) l.Visible = true; }
        public void TurnOff(string name) { var l = this[name]; if (l != null) l.Visible = false; }
    }

    /// <summary>Materials by name.</summary>
    public class MaterialKeyedCollection : Dictionary<string, Material>
    {
        public MaterialKeyedCollection() : base(StringComparer.OrdinalIgnoreCase) { }

        public new void Add(string name, Material material) { base[name] = material; }
    }
}
