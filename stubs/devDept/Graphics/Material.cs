// Stand-in for Eyeshot (devDept.Graphics), a commercial CAD control that no registry serves.
using System.Drawing;

namespace devDept.Graphics
{
    /// <summary>Surface material (colours, shininess, textures), kept as data.</summary>
    public class Material
    {
        /// <summary>
        /// Stores material colours, shininess and textures as plain properties; the texture-only
        /// constructor keeps the default colours.
        /// </summary>
        public Material(Bitmap texture) { DiffuseTexture = texture; }

        public Material(Color ambient, Color diffuse, Color specular, float shininess, float environment, Bitmap diffuseTexture, Bitmap bumpTexture)
        {
            Ambient = ambient; Diffuse = diffuse; Specular = specular;
            Shininess = shininess; Environment = environment;
            DiffuseTexture = diffuseTexture; BumpTexture = bumpTexture;
        }

        public Color Ambient { get; set; } = Color.FromArgb(255, 51, 51, 51);
        public Color Diffuse { get; set; } = Color.FromArgb(255, 204, 204, 204);
        public Color Specular { get; set; } = Color.FromArgb(255, 255, 255, 255);
        public float Shininess { get; set; } = 0.5f;
        public float Environment { get; set; }
        public Bitmap DiffuseTexture { get; set; }
        public Bitmap BumpTexture { get; set; }
    }
}
