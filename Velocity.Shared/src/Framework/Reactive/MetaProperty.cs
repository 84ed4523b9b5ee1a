/*
 * Captures a single property from a lambda such as x => x.Name, keeping its name and a compiled
 * getter; ObservableProperty uses both to read and watch the value.
 */
namespace Velocity.Shared.Framework.Reactive
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;

    public static class MetaProperty
    {
        /// <summary>
        /// Single() throws unless the chain returned for the expression holds exactly one property.
        /// </summary>
        public static MetaProperty<TObject, TProp> From<TObject, TProp>(Expression<Func<TObject, TProp>> propExpr)
        {
            return new MetaProperty<TObject, TProp>
                   {
                       Name = Support.GetPropertyChain(propExpr).Single().Name,
                       GetFunc = propExpr.Compile()
                   };
        }
    }

    public class MetaProperty<TObject, TProp>
    {
        internal string Name { get; set; }

        internal Func<TObject, TProp> GetFunc { get; set; }
    }
}
