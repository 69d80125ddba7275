/*
 * Abstract description of one ad waterfall step, which subclasses fill with identifiers, a step
 * object and, optionally, a manager type.
 */
using System;

namespace Common.Waterfall {

    public abstract class AdWaterfallStepDefinition {

        public abstract String GetStepSettingsIdentifier();
        public abstract String GetServerSideID();
        public abstract IAdWaterfallStep GetAdWaterfallStep();

        public virtual Type ToAppropriateManagerTypeForDisabling() { return null; }
    }
}
