/*
 * Plain data records for one insert-step entry: a patient uid, a path, step counts, a group of
 * head photos, a group of tooth photos, an X-ray group, and times held as strings. Constructors
 * fill every string with "" and create the nested photo objects, so a new instance has none of
 * these members null. Only step_insert is derived, and it is the larger of the upper and lower
 * step counts.
 */
using System;
using System.Linq;

namespace cyleLio.Common
{
    public class InsertStepInfo
    {
        public int id { get; set; }
        public int patient_uid { get; set; }
        public string path { get; set; }
        public int programs_num { get; set; }
        public int step_up { get; set; }
        public int step_down { get; set; }
        public int step_insert
        {
            get
            {
                // The larger of the two counts, so 12 up and 15 down gives 15; it is computed on
                // each read and cannot be set.
                return Math.Max(step_up, step_down);
            }
        }
        public HeadPhotos head_photo { get; set; }
        public ToothPhotos tooth_photo { get; set; }
        public XRayPhotos x_photo { get; set; }
        public string treatment_program_path { get; set; }
        public string operation_time { get; set; }
        public string create_time { get; set; }
        public string update_time { get; set; }

        public InsertStepInfo()
        {
            id = 0;
            patient_uid = 0;
            path = "";
            programs_num = 0;
            step_up = 0;
            step_down = 0;
            // Each new entry gets its own photo objects, with every image path starting empty.
            head_photo = new HeadPhotos();
            tooth_photo = new ToothPhotos();
            x_photo = new XRayPhotos();
            treatment_program_path = "";
            operation_time = "";
            create_time = "";
            update_time = "";
        }
    }

    /// <summary>
    /// Five face image paths, each defaulting to an empty string.
    /// </summary>
    public class HeadPhotos
    {
        public string faceImage1 { get; set; }
        public string faceImage2 { get; set; }
        public string faceImage3 { get; set; }
        public string faceImage4 { get; set; }
        public string faceImage5 { get; set; }

        public HeadPhotos()
        {
            faceImage1 = "";
            faceImage2 = "";
            faceImage3 = "";
            faceImage4 = "";
            faceImage5 = "";
        }
    }

    /// <summary>
    /// Six mouth image paths, each defaulting to an empty string.
    /// </summary>
    public class ToothPhotos
    {
        public string mouthImage1 { get; set; }
        public string mouthImage2 { get; set; }
        public string mouthImage3 { get; set; }
        public string mouthImage4 { get; set; }
        public string mouthImage5 { get; set; }
        public string mouthImage6 { get; set; }
        public ToothPhotos()
        {
            mouthImage1 = "";
            mouthImage2 = "";
            mouthImage3 = "";
            mouthImage4 = "";
            mouthImage5 = "";
            mouthImage6 = "";
        }
    }

}
