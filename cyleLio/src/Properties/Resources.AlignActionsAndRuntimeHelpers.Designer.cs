namespace cyleLio.Properties
{
    internal partial class Resources
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString44884()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(44884), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString44960()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(44960), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45018()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45018), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45086()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45086), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45154()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45154), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45228()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45228), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45302()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45302), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45378()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45378), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45452()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45452), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45488()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45488), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45538()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45538), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45574()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45574), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45620()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45620), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45658()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45658), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45702()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45702), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45738()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45738), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45776()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45776), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45812()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45812), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45848()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45848), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45884()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45884), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45928()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45928), @resourceCulture);
        }

        internal static string String_Version_Tooltip
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GetResourceString(@ResourceManager, DecodeString(3500), @resourceCulture);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString45990()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(45990), @resourceCulture);
        }

        internal static string Submit_Success
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GetResourceString(@ResourceManager, DecodeString(46016), @resourceCulture);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46048()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46048), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46122()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46122), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46186()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46186), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46250()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46250), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46306()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46306), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46354()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46354), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46400()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46400), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46452()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46452), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46518()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46518), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46574()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46574), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46644()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46644), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46696()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46696), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46754()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46754), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46814()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46814), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46870()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46870), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46926()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46926), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString46976()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(46976), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47026()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47026), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47086()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47086), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47146()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47146), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47222()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47222), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47308()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47308), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47396()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47396), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47442()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47442), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47488()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47488), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47566()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47566), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47634()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47634), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47710()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47710), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47752()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47752), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47806()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47806), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47860()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47860), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47914()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47914), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString47980()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(47980), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48048()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48048), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48130()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48130), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48214()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48214), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48292()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48292), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48372()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48372), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48452()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48452), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48534()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48534), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48600()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48600), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48668()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48668), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48738()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48738), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48810()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48810), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48874()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48874), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48926()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48926), @resourceCulture);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResourceString48982()
        {
            return (string)@GetResourceString(@ResourceManager, DecodeString(48982), @resourceCulture);
        }

        internal static string ToothStagingView_AlignActionType_Active
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GetResourceString(@ResourceManager, DecodeString(49050), @resourceCulture);
            }
        }

        internal static string ToothStagingView_AlignActionType_AttachOff
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GetResourceString(@ResourceManager, DecodeString(49132), @resourceCulture);
            }
        }

        internal static string ToothStagingView_AlignActionType_AttachOn
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GetResourceString(@ResourceManager, DecodeString(49220), @resourceCulture);
            }
        }

        internal static string ToothStagingView_AlignActionType_Over
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GetResourceString(@ResourceManager, DecodeString(49306), @resourceCulture);
            }
        }

        internal static string ToothStagingView_AlignActionType_Passive
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GetResourceString(@ResourceManager, DecodeString(49384), @resourceCulture);
            }
        }

        internal static string Menu_Export_Success
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)@GetResourceString(@ResourceManager, DecodeString(6902), @resourceCulture);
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
