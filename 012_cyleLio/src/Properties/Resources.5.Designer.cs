namespace cyleLio.Properties
{
    internal partial class Resources
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString44884()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(44884), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString44960()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(44960), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45018()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45018), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45086()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45086), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45154()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45154), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45228()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45228), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45302()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45302), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45378()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45378), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45452()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45452), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45488()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45488), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45538()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45538), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45574()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45574), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45620()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45620), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45658()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45658), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45702()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45702), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45738()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45738), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45776()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45776), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45812()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45812), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45848()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45848), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45884()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45884), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45928()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45928), @a54GYFsK1n);
        }

        internal static string String_Version_Tooltip
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(3500), @a54GYFsK1n);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45990()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(45990), @a54GYFsK1n);
        }

        internal static string Submit_Success
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46016), @a54GYFsK1n);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46048()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46048), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46122()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46122), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46186()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46186), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46250()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46250), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46306()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46306), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46354()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46354), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46400()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46400), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46452()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46452), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46518()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46518), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46574()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46574), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46644()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46644), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46696()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46696), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46754()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46754), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46814()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46814), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46870()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46870), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46926()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46926), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46976()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(46976), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47026()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47026), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47086()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47086), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47146()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47146), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47222()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47222), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47308()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47308), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47396()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47396), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47442()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47442), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47488()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47488), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47566()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47566), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47634()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47634), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47710()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47710), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47752()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47752), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47806()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47806), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47860()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47860), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47914()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47914), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47980()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(47980), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48048()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48048), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48130()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48130), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48214()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48214), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48292()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48292), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48372()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48372), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48452()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48452), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48534()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48534), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48600()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48600), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48668()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48668), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48738()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48738), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48810()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48810), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48874()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48874), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48926()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48926), @a54GYFsK1n);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48982()
        {
            return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(48982), @a54GYFsK1n);
        }

        internal static string ToothStagingView_AlignActionType_Active
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(49050), @a54GYFsK1n);
            }
        }

        internal static string ToothStagingView_AlignActionType_AttachOff
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(49132), @a54GYFsK1n);
            }
        }

        internal static string ToothStagingView_AlignActionType_AttachOn
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(49220), @a54GYFsK1n);
            }
        }

        internal static string ToothStagingView_AlignActionType_Over
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(49306), @a54GYFsK1n);
            }
        }

        internal static string ToothStagingView_AlignActionType_Passive
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(49384), @a54GYFsK1n);
            }
        }

        internal static string Menu_Export_Success
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GqT9BoCdxJGwTcmM2sb(@ResourceManager, DecodeString(6902), @a54GYFsK1n);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            @v5UvE2TJBmGOOJd4gD.@wLtxAhqBtl7LS8aeSP.@ujLpXPMzq94Mx();
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            return @QeUNEOGdrTaPH7sO5A.@vDTjTEH8jn2pcrJrmp.@t2gpXPW94so8l(token);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Type GetTypeFromHandle(global::System.RuntimeTypeHandle handle)
        {
            return global::System.Type.GetTypeFromHandle(handle);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object DecodeString(int id)
        {
            return @b9YHCTK85IKoJpLjyj.@X81rrb8acXynQBcdwt.@MLtfBL1f6D(id);
        }
    }
}
