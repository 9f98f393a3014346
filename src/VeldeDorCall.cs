/*
 * Extends the shared Call model with state data that arrives in each CallUpdateInfo. Update lets
 * the base class process the info first. It then merges a StateObject payload into the call: the
 * first known type, a tag-keyed map of state objects, and a sticky click-to-dial flag. Actions
 * narrows the base action set based on the current call state.
 */
namespace Device.VeldeDor
{
    using System.Collections.Generic;
    using UC.Common;
    using UC.Common.Device;
    using UC.Common.Device.Features;
    using UC.Common.Extensions;
    using UC.Common.Misc;

    public class VeldeDorCall : Call
    {
        /// <summary>
        /// Becomes true once any update reports click-to-dial; Update never sets it back to false.
        /// </summary>
        public bool ClickToDial;

        /// <summary>
        /// Taken from the first update whose state carries a type; later types do not overwrite it.
        /// </summary>
        public string Type;

        /// <summary>
        /// Keyed by lowercased tag, so a tag that differs only in case replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, StateObject> tags = new Dictionary<string, StateObject>();

        protected internal VeldeDorCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
        {
        }

        public Dictionary<string, StateObject> Tags => this.tags;

        public override CallAction Actions
        {
            get
            {
                var actions = base.Actions;

                // Both flags are removed in every state, whatever the base class allowed.
                actions &= ~CallAction.InProgressCall;
                actions &= ~CallAction.AnotherCall;

                // Conference stays available only while the call is locally held; in any other
                // state the flag is cleared even when the base set includes it.
                if (this.CallState != CallState.LocalHeld)
                {
                    actions &= ~CallAction.Conference;
                }
                return actions;
            }
        }

        public override UpdateResult Update(CallUpdateInfo info)
        {
            var result = base.Update(info);

            // When Data holds no StateObject this yields null, and only the base update applies.
            var state = info.Data.Cast<StateObject>();

            if (state == null)
            {
                return result;
            }

            // If the first state has a null Type, the field stays null and a later update can
            // still fill it.
            if (this.Type == null)
            {
                this.Type = state.Type;
            }

            var tag = state.Tag?.ToLower();

            if (tag != null)
            {
                this.Tags[tag] = state;
            }

            if (state.ClickToDial)
            {
                this.ClickToDial = state.ClickToDial;
            }

            return result;
        }

        /// <summary>
        /// Holder for one state payload; OriginalId can be set only from within this assembly.
        /// </summary>
        public class StateObject
        {
            private string type;

            private string tag;

            private string transportId;

            private string originalId;

            private bool clickToDial;

            public string Type
            {
                get
                {
                    return type;
                }

                set
                {
                    type = value;
                }

            }

            public string Tag
            {
                get
                {
                    return tag;
                }
                set
                {
                    tag = value;
                }
            }

            public string TransportId
            {
                get
                {
                    return transportId;
                }

                set
                {
                    transportId = value;
                }
            }

            public string OriginalId
            {
                get
                {
                    return originalId;
                }

                internal set
                {
                    originalId = value;
                }
            }

            public bool ClickToDial
            {
                get
                {
                    return clickToDial;
                }

                set
                {
                    clickToDial = value;
                }
            }
        }
    }
}
