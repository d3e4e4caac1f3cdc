/*
 * Base for entities whose Clone makes a shallow MemberwiseClone, so reference-typed members stay
 * shared between copies.
 */
using System;

namespace ZalnoVel.BizModel.Entity
{
    public abstract class EntityBase: ICloneable
    {
        protected EntityBase()
        {
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
