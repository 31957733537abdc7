/*
 * Supplies text to the rest of the program through static read-only members. Each member turns a
 * fixed integer into a key with GetResourceKey, then passes that key, ResourceManager and
 * resourceCulture to GetResourceString and casts the result to string. No member keeps state of
 * its own. The only shared inputs are the ResourceManager and resourceCulture members of this
 * partial class, and they are read anew on every call. Members need no call order, and some are
 * properties while others are parameterless methods, so callers write Name for the first kind and
 * Name() for the second.
 */
namespace cyleLio.Properties {
    internal partial class Resources {
        
        /// <summary>
        /// Every accessor in this class follows one pattern. The integer passed to
        /// GetResourceKey is the only thing that picks the resource, so each number must stay
        /// with its own member. Giving two members the same number makes them return the same text.
        /// The lookup runs again on every read, since nothing here caches the result.
        /// </summary>
        internal static string Cmd_AttachAndCuts_Add {
            get {
                // The explicit string cast turns a null result into null, so a caller gets null
                // back unchanged if the lookup yields nothing for this key.
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18342), resourceCulture)));
            }
        }
        
        /// <summary>
        /// CALoc_Add reads key 18404 and Cmd_AttachAndCuts_Add reads 18342, so the two can return
        /// different text even though both names end in Add.
        /// </summary>
        internal static string CALoc_Add {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18404), resourceCulture)));
            }
        }
        
        /// <summary>
        /// The nine A tooltips and three C tooltips below use keys that rise by 82 at each step,
        /// from 18466 for A1 to 19368 for C3. A member inserted among them needs a number of its
        /// own, because every existing number is bound to its member.
        /// </summary>
        internal static string Cmd_AttachAndCuts_Add_A1_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18466), resourceCulture)));
            }
        }
        
        internal static string Cmd_AttachAndCuts_Add_A2_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18548), resourceCulture)));
            }
        }
        
        /// <summary>
        /// A3 gets 18630, which is A1's 18466 plus 2 × 82, as the third entry in that run. Nothing
        /// in the getter relies on this spacing, though; only the number itself matters.
        /// </summary>
        internal static string Cmd_AttachAndCuts_Add_A3_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18630), resourceCulture)));
            }
        }
        
        internal static string Cmd_AttachAndCuts_Add_A4_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18712), resourceCulture)));
            }
        }
        
        internal static string Cmd_AttachAndCuts_Add_A5_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18794), resourceCulture)));
            }
        }
        
        internal static string Cmd_AttachAndCuts_Add_A6_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18876), resourceCulture)));
            }
        }
        
        internal static string Cmd_AttachAndCuts_Add_A7_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(18958), resourceCulture)));
            }
        }
        
        /// <summary>
        /// A8 reads 19040, which is 18466 plus 7 × 82. A slip of one step here would return A9's
        /// text, because A9 owns 19122.
        /// </summary>
        internal static string Cmd_AttachAndCuts_Add_A8_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19040), resourceCulture)));
            }
        }
        
        internal static string Cmd_AttachAndCuts_Add_A9_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19122), resourceCulture)));
            }
        }
        
        /// <summary>
        /// C1 carries on from A9 (19122 + 82 = 19204), so the A and C tooltips share one unbroken
        /// run of keys with no gap between the groups.
        /// </summary>
        internal static string Cmd_AttachAndCuts_Add_C1_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19204), resourceCulture)));
            }
        }
        
        internal static string Cmd_AttachAndCuts_Add_C2_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19286), resourceCulture)));
            }
        }
        
        internal static string Cmd_AttachAndCuts_Add_C3_ToolTipContent {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19368), resourceCulture)));
            }
        }
        
        /// <summary>
        /// From here on, most members are parameterless methods rather than properties. Turning one
        /// into a property, or the other way round, changes every call site even though the lookup
        /// stays the same.
        /// </summary>
        internal static string AddText() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19450), resourceCulture)));
            }
        internal static string AddReference() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19532), resourceCulture)));
            }
        internal static string AddReferencePointFormat() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19572), resourceCulture)));
            }
        /// <summary>
        /// The gaps between keys are no longer even here (19572, 19614, 19644, 19730), so a
        /// member's number cannot be worked out from its neighbours. Each one has to be taken as
        /// written.
        /// </summary>
        internal static string AddRefShort() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19614), resourceCulture)));
            }
        internal static string AddRefs() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19644), resourceCulture)));
            }
        internal static string AddReferenceHint() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19730), resourceCulture)));
            }
        internal static string UseLine() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19808), resourceCulture)));
            }
        /// <summary>
        /// UseLineForCut() reads 19886 and UseLine() reads 19808. The shared stem in the names does
        /// not link the keys, and each lookup stands alone.
        /// </summary>
        internal static string UseLineForCut() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19886), resourceCulture)));
            }
        internal static string AddLineHint() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(19968), resourceCulture)));
            }
        /// <summary>
        /// The Cmd_sbar properties use keys far below the rest of the class, between 7340 and 7542.
        /// Their order differs from declaration order: Others is declared before Overview but has
        /// the higher key, 7542 against 7414.
        /// </summary>
        internal static string Cmd_sbar_Changes {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(7340), resourceCulture)));
            }
        }
        
        internal static string Cmd_sbar_Comments {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(7376), resourceCulture)));
            }
        }
        
        internal static string Cmd_sbar_Others {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(7542), resourceCulture)));
            }
        }
        
        /// <summary>
        /// Overview's 7414 falls between Comments at 7376 and Staging at 7506. Reordering these
        /// declarations has no effect on which text each property returns.
        /// </summary>
        internal static string Cmd_sbar_Overview {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(7414), resourceCulture)));
            }
        }
        
        /// <summary>
        /// Photos is the only sbar member with a key in the higher run, 20048, just after
        /// AddLineHint's 19968. Any work done on the sbar keys by range would miss it.
        /// </summary>
        internal static string Cmd_sbar_Photos {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20048), resourceCulture)));
            }
        }
        
        internal static string Cmd_sbar_Staging {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(7506), resourceCulture)));
            }
        }
        
        /// <summary>
        /// AttachAndCuts() is a method reading 20082, while Cmd_AttachAndCuts_Add is a property
        /// reading 18342. The names share a stem, but the two read separate entries and are called
        /// with different syntax.
        /// </summary>
        internal static string AttachAndCuts() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20082), resourceCulture)));
            }
        internal static string Function() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20122), resourceCulture)));
            }
        internal static string ApCut() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20160), resourceCulture)));
            }
        internal static string ApRefs() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20228), resourceCulture)));
            }
        internal static string MouseOverHint() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20290), resourceCulture)));
            }
        internal static string VisibleOnceReferenceAdded() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20326), resourceCulture)));
            }
        /// <summary>
        /// resourceCulture is passed on every call, so the lookup receives whatever value it holds
        /// at that moment. A string already handed to a caller does not change if resourceCulture
        /// changes later.
        /// </summary>
        internal static string LetPFormat() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20392), resourceCulture)));
            }
        internal static string NotVisible() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20444), resourceCulture)));
            }
        internal static string AddAndEqual() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20496), resourceCulture)));
            }
        internal static string QuotedKey() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20578), resourceCulture)));
            }
        /// <summary>
        /// NotVisible(), NotVisible2() and NotVisible3() read 20444, 20626 and 20704. The digit at
        /// the end of a name is not part of the key, so renaming one of them does not change its
        /// text.
        /// </summary>
        internal static string NotVisible2() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20626), resourceCulture)));
            }
        internal static string NotVisible3() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20704), resourceCulture)));
            }
        internal static string UndoAsked() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20738), resourceCulture)));
            }
        /// <summary>
        /// Ref() reads 20802 and RefsFormat() reads 20864. The one-name-extends-the-other pattern
        /// says nothing about their keys, which are fixed only by the literals.
        /// </summary>
        internal static string Ref() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20802), resourceCulture)));
            }
        internal static string RefsFormat() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20864), resourceCulture)));
            }
        internal static string HasValueFormat() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20938), resourceCulture)));
            }
        internal static string UndoSuccessful() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(20968), resourceCulture)));
            }
        internal static string CalculateAcrossCorner() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21028), resourceCulture)));
            }
        internal static string StagingAdded() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21056), resourceCulture)));
            }
        internal static string StageBaseAndVectorAdded() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21114), resourceCulture)));
            }
        /// <summary>
        /// TrueText() and FalseText() return looked-up strings under 21174 and 21296, not bool
        /// values, so any test against them is a string comparison.
        /// </summary>
        internal static string TrueText() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21174), resourceCulture)));
            }
        internal static string RefContainsCheck() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21236), resourceCulture)));
            }
        internal static string FalseText() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21296), resourceCulture)));
            }
        internal static string GreaterThanZero() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21358), resourceCulture)));
            }
        /// <summary>
        /// ApCost() at 21424 and Cost() at 21542 are separate lookups, so the two names can give
        /// unlike text for the same resourceCulture.
        /// </summary>
        internal static string ApCost() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21424), resourceCulture)));
            }
        internal static string SummaryFormat() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21454), resourceCulture)));
            }
        internal static string CurrencyCode() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21514), resourceCulture)));
            }
        internal static string Cost() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21542), resourceCulture)));
            }
        internal static string PointsSummaryFormat() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21600), resourceCulture)));
            }
        internal static string PointsSummaryHeader() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21634), resourceCulture)));
            }
        /// <summary>
        /// Maxilla() reads 21710 and Mandible() reads 21802. Swapping these two literals would swap
        /// the returned text without any compile-time sign.
        /// </summary>
        internal static string Maxilla() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21710), resourceCulture)));
            }
        internal static string Mandible() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21802), resourceCulture)));
            }
        internal static string AugmentationWithPrecalculated() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21878), resourceCulture)));
            }
        internal static string Successful() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21942), resourceCulture)));
            }
        /// <summary>
        /// PassiveAugmentationWithPrecalculated() and ModifiedAugmentationWithPrecalculated() use
        /// 21972 and 22032, apart from the plain variant's 21878. Each variant is looked up on its
        /// own and shares no text by name.
        /// </summary>
        internal static string PassiveAugmentationWithPrecalculated() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(21972), resourceCulture)));
            }
        internal static string ModifiedAugmentationWithPrecalculated() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22032), resourceCulture)));
            }
        internal static string AugmentationDone() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22062), resourceCulture)));
            }
        internal static string BackExtrusion() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22122), resourceCulture)));
            }
        /// <summary>
        /// No() at 22158 and Yes() at 22254 are declared apart, with ApCut2() between them. Where a
        /// member sits in the file plays no part in what it returns.
        /// </summary>
        internal static string No() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22158), resourceCulture)));
            }
        /// <summary>
        /// ApCut2() reads 22224, unrelated to ApCut()'s 20160, so the two can return different text
        /// although one name extends the other.
        /// </summary>
        internal static string ApCut2() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22224), resourceCulture)));
            }
        internal static string Yes() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22254), resourceCulture)));
            }
        internal static string EnvPointsHeader() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22314), resourceCulture)));
            }
        internal static string EnvironmentalColorsChange() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22376), resourceCulture)));
            }
        internal static string RefStartupPoint() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22438), resourceCulture)));
            }
        internal static string Hide() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22498), resourceCulture)));
            }
        internal static string Visible() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22532), resourceCulture)));
            }
        internal static string Hard() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22596), resourceCulture)));
            }
        /// <summary>
        /// BaseNotSetCorrect() reads 22674, which lies between Hard() at 22596 and Walls() at
        /// 22706. The keys keep rising in declaration order from 20048 up to the end of the class.
        /// </summary>
        internal static string BaseNotSetCorrect() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22674), resourceCulture)));
            }
        internal static string Walls() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22706), resourceCulture)));
            }
        internal static string NoRecord() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22768), resourceCulture)));
            }
        internal static string Mesh() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22798), resourceCulture)));
            }
        /// <summary>
        /// LongTextHandling() holds the highest key here, 22858. A new member's number has to be
        /// checked against every other key, not only the last one, because the sbar keys sit far
        /// below the rest.
        /// </summary>
        internal static string LongTextHandling() {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(22858), resourceCulture)));
            }
    }
}
