/*
 * Carries three X-ray image strings, each null until set.
 */
namespace cyleLio.Common
{
    public class XRayPhotos
    {
        public string xRayImage1 { get; set; }

        public string xRayImage2 { get; set; }

        public string xRayImage3 { get; set; }
    }
}
