namespace cyleLio.Windows.Data
{
    // The codes PatientStatusConverter maps besides its plain numbers (1, 2, 10, 21 to 26, 100, 101);
    // their values differ from those numbers and from each other, as the converter's switch needs.

    /// <summary>
    /// State of a patient's data on this machine and on the server.
    /// </summary>
    public enum PatientDataStatus
    {
        Save = 3,
        Reupload = 4,
        Upload = 5,
        Return = 6,
        Err = 7,
        CancelBack = 8
    }

    /// <summary>
    /// Standard photo positions of a patient's photo set.
    /// </summary>
    public enum StandardStatus
    {
        All = 30,
        AugenDown,
        CervicalUpOrDown,
        LeftJob,
        Profile,
        RightJob,
        SimplicityFace,
        SitSmile,
        StupidMouth,
        SwayHead,
        TiltRight,
        UpFace,
        N
    }
}
