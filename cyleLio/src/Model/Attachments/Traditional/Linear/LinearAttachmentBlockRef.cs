using System;
using System.Collections.Generic;
using cyleLio.Common;
using cyleLio.Core;
using devDept.Eyeshot.Entities;
using devDept.Geometry;



namespace cyleLio.Model.Attachments.Traditional.Linear
{
    /// <summary>
    /// Description of the linear attachment cut-away class
    /// </summary>
    public abstract class LinearAttachmentBlockRef : TraditionalAttachmentBr
    {
        /// <summary>
        /// Linear cut-aways (cutouts, towing hooks) go on canines, premolars and molars and come in one size
        /// </summary>
        protected LinearAttachmentBlockRef(Entity entityRef, Transformation t, string blockName) : base(entityRef, t, blockName)
        {
            _targetToothTypes = ToothType.Canine | ToothType.Molar;
            _sizeMode = new List<AttachmentSizeType>() { AttachmentSizeType.ThreeMillimeter };
        }

        private ToothType _targetToothTypes;
        /// <summary>
        /// Target tooth position
        /// </summary>
        public override ToothType TargetToothTypes
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _targetToothTypes;
            }
        }

        private List<AttachmentSizeType> _sizeMode;
        /// <summary>
        /// Attachment size available type
        /// </summary>
        public override List<AttachmentSizeType> SizeMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Returns the stored list itself rather than a copy, so changes made by a caller
                // affect this attachment.
                return _sizeMode;
            }
        }

        /// <summary>
        /// Current attachment size type
        /// </summary>
        public override AttachmentSizeType CurrentSizeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Linear cut-outs have one fixed size, so this always returns three millimetres,
                // whatever is in SizeMode or was last assigned.
                return AttachmentSizeType.ThreeMillimeter;
            }
            // Assignments are accepted and discarded so that callers setting a size on any
            // attachment need no special case; reading back always gives three millimetres.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// Attachment type
        /// </summary>
        public override AttachmentType Type
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Every subclass reports LinearCutout, so code that branches on Type treats all
                // linear variants alike.
                return AttachmentType.LinearCutout;
            }
        }
    }
}
