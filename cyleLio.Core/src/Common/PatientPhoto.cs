/*
 * Holds an id and fourteen image location strings for one record, and turns each string into a WPF
 * BitmapImage when it is first asked for. Each of the fourteen read-only image properties pairs
 * one string property with one private cache field. The first read with a non-empty string builds
 * the image and stores it, and later reads return that stored object. The strings tooth_photo0 to
 * tooth_photo4 feed PhotoHead1 to PhotoHead5, tooth_photo5 to tooth_photo10 feed PhotoTooth1 to
 * PhotoTooth6, and x_photo1 to x_photo3 feed PhotoXRay1 to PhotoXRay3. Set the strings before the
 * first read, because a cached image is never rebuilt.
 */
using System;
using System.Windows.Media.Imaging;

namespace cyleLio.Common
{
    public class PatientPhoto
    {
        /// <summary>
        /// These fields cache the built images, one per image property. Each stays null until its
        /// getter first runs with a non-empty source string, and nothing in the class sets it back
        /// to null.
        /// </summary>
        private BitmapImage tooth_photoHead1;
        private BitmapImage tooth_photoHead2;
        private BitmapImage tooth_photoHead3;
        private BitmapImage tooth_photoHead4;
        private BitmapImage tooth_photoHead5;
        private BitmapImage tooth_photoTooth1;
        private BitmapImage tooth_photoTooth2;
        private BitmapImage tooth_photoTooth3;
        private BitmapImage tooth_photoTooth4;
        private BitmapImage tooth_photoTooth5;
        private BitmapImage tooth_photoTooth6;
        private BitmapImage tooth_photoXray1;
        private BitmapImage tooth_photoXray2;
        private BitmapImage tooth_photoXray3;

        private int _id;
        /// <summary>
        /// Image locations are kept as plain strings. The getters pass them to new Uri, so each
        /// must be an absolute URI or a full file path; otherwise the first read of the matching
        /// image property throws UriFormatException.
        /// </summary>
        private string _tooth_photo0;
        private string _tooth_photo1;
        private string _tooth_photo2;
        private string _tooth_photo3;
        private string _tooth_photo4;
        private string _tooth_photo5;
        private string _tooth_photo6;
        private string _tooth_photo7;
        private string _tooth_photo8;
        private string _tooth_photo9;
        private string _tooth_photo10;
        private string _x_photo1;
        private string _x_photo2;
        private string _x_photo3;

        /// <summary>
        /// No image getter reads the id.
        /// </summary>
        public int id { get => _id; set => _id = value; }

        /// <summary>
        /// The setters only store the string. Changing a string after its image was read does not
        /// change what the image property returns, because the getter checks the cache first.
        /// </summary>
        public string tooth_photo0 { get => _tooth_photo0; set => _tooth_photo0 = value; }
        public string tooth_photo1 { get => _tooth_photo1; set => _tooth_photo1 = value; }
        public string tooth_photo2 { get => _tooth_photo2; set => _tooth_photo2 = value; }
        public string tooth_photo3 { get => _tooth_photo3; set => _tooth_photo3 = value; }
        public string tooth_photo4 { get => _tooth_photo4; set => _tooth_photo4 = value; }
        public string tooth_photo5 { get => _tooth_photo5; set => _tooth_photo5 = value; }
        public string tooth_photo6 { get => _tooth_photo6; set => _tooth_photo6 = value; }
        public string tooth_photo7 { get => _tooth_photo7; set => _tooth_photo7 = value; }
        public string tooth_photo8 { get => _tooth_photo8; set => _tooth_photo8 = value; }
        public string tooth_photo9 { get => _tooth_photo9; set => _tooth_photo9 = value; }
        public string tooth_photo10 { get => _tooth_photo10; set => _tooth_photo10 = value; }

        /// <summary>
        /// The X-ray locations are read only by PhotoXRay1 to PhotoXRay3.
        /// </summary>
        public string x_photo1 { get => _x_photo1; set => _x_photo1 = value; }
        public string x_photo2 { get => _x_photo2; set => _x_photo2 = value; }
        public string x_photo3 { get => _x_photo3; set => _x_photo3 = value; }

        public BitmapImage PhotoHead1
        {
            get
            {
                // On a cache hit the getter returns without looking at tooth_photo0 again, so any
                // later change to tooth_photo0 is ignored.
                if (tooth_photoHead1 != null)
                    return tooth_photoHead1;

                // A null or empty string leaves the cache empty. If tooth_photo0 is set later, the
                // next read still builds the image.
                if (string.IsNullOrEmpty(tooth_photo0))
                    return null;

                // If the string is invalid, new Uri throws before anything is cached, and every
                // later read throws again with the same string. On success the image is stored, so
                // no later read reaches this line.
                tooth_photoHead1 = new BitmapImage(new Uri(tooth_photo0));

                return tooth_photoHead1;
            }
        }

        public BitmapImage PhotoHead2
        {
            get
            {
                if (tooth_photoHead2 != null)
                    return tooth_photoHead2;

                if (string.IsNullOrEmpty(tooth_photo1))
                    return null;

                // PhotoHead2 to PhotoHead5 each read the string one index lower than their own
                // number; for example, PhotoHead2 uses tooth_photo1 and PhotoHead5 uses
                // tooth_photo4.
                tooth_photoHead2 = new BitmapImage(new Uri(tooth_photo1));

                return tooth_photoHead2;
            }
        }

        public BitmapImage PhotoHead3
        {
            get
            {
                if (tooth_photoHead3 != null)
                    return tooth_photoHead3;

                if (string.IsNullOrEmpty(tooth_photo2))
                    return null;

                tooth_photoHead3 = new BitmapImage(new Uri(tooth_photo2));

                return tooth_photoHead3;
            }
        }

        public BitmapImage PhotoHead4
        {
            get
            {
                if (tooth_photoHead4 != null)
                    return tooth_photoHead4;

                if (string.IsNullOrEmpty(tooth_photo3))
                    return null;

                tooth_photoHead4 = new BitmapImage(new Uri(tooth_photo3));

                return tooth_photoHead4;
            }
        }

        public BitmapImage PhotoHead5
        {
            get
            {
                if (tooth_photoHead5 != null)
                    return tooth_photoHead5;

                if (string.IsNullOrEmpty(tooth_photo4))
                    return null;

                tooth_photoHead5 = new BitmapImage(new Uri(tooth_photo4));

                return tooth_photoHead5;
            }
        }

        /// <summary>
        /// The tooth images follow the same lazy pattern but with a shift of four: PhotoTooth1
        /// reads tooth_photo5, so PhotoToothN uses tooth_photo(N+4), and PhotoTooth6 reads
        /// tooth_photo10.
        /// </summary>
        public BitmapImage PhotoTooth1
        {
            get
            {
                if (tooth_photoTooth1 != null)
                    return tooth_photoTooth1;

                if (string.IsNullOrEmpty(tooth_photo5))
                    return null;

                tooth_photoTooth1 = new BitmapImage(new Uri(tooth_photo5));

                return tooth_photoTooth1;
            }
        }

        public BitmapImage PhotoTooth2
        {
            get
            {
                if (tooth_photoTooth2 != null)
                    return tooth_photoTooth2;

                if (string.IsNullOrEmpty(tooth_photo6))
                    return null;

                tooth_photoTooth2 = new BitmapImage(new Uri(tooth_photo6));

                return tooth_photoTooth2;
            }
        }

        public BitmapImage PhotoTooth3
        {
            get
            {
                if (tooth_photoTooth3 != null)
                    return tooth_photoTooth3;

                if (string.IsNullOrEmpty(tooth_photo7))
                    return null;

                tooth_photoTooth3 = new BitmapImage(new Uri(tooth_photo7));

                return tooth_photoTooth3;
            }
        }

        public BitmapImage PhotoTooth4
        {
            get
            {
                if (tooth_photoTooth4 != null)
                    return tooth_photoTooth4;

                if (string.IsNullOrEmpty(tooth_photo8))
                    return null;

                tooth_photoTooth4 = new BitmapImage(new Uri(tooth_photo8));

                return tooth_photoTooth4;
            }
        }

        public BitmapImage PhotoTooth5
        {
            get
            {
                if (tooth_photoTooth5 != null)
                    return tooth_photoTooth5;

                if (string.IsNullOrEmpty(tooth_photo9))
                    return null;

                tooth_photoTooth5 = new BitmapImage(new Uri(tooth_photo9));

                return tooth_photoTooth5;
            }
        }

        public BitmapImage PhotoTooth6
        {
            get
            {
                if (tooth_photoTooth6 != null)
                    return tooth_photoTooth6;

                if (string.IsNullOrEmpty(tooth_photo10))
                    return null;

                tooth_photoTooth6 = new BitmapImage(new Uri(tooth_photo10));

                return tooth_photoTooth6;
            }
        }

        /// <summary>
        /// The X-ray images use the same pattern with matching numbers, so PhotoXRay1 reads
        /// x_photo1, and the same caching rules apply.
        /// </summary>
        public BitmapImage PhotoXRay1
        {
            get
            {
                if (tooth_photoXray1 != null)
                    return tooth_photoXray1;

                if (string.IsNullOrEmpty(x_photo1))
                    return null;

                tooth_photoXray1 = new BitmapImage(new Uri(x_photo1));

                return tooth_photoXray1;
            }
        }

        public BitmapImage PhotoXRay2
        {
            get
            {
                if (tooth_photoXray2 != null)
                    return tooth_photoXray2;

                if (string.IsNullOrEmpty(x_photo2))
                    return null;

                tooth_photoXray2 = new BitmapImage(new Uri(x_photo2));

                return tooth_photoXray2;
            }
        }

        public BitmapImage PhotoXRay3
        {
            get
            {
                if (tooth_photoXray3 != null)
                    return tooth_photoXray3;

                if (string.IsNullOrEmpty(x_photo3))
                    return null;

                // This is the last of the fourteen image properties. The class has no member that
                // clears a cached image, so showing a changed source for an image that was already
                // read means creating a new PatientPhoto.
                tooth_photoXray3 = new BitmapImage(new Uri(x_photo3));

                return tooth_photoXray3;
            }
        }

    }
}
