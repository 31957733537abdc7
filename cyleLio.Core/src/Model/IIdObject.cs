/*
 * Declares a read-only string Id for objects that expose an identifier.
 */
using System;

namespace cyleLio.Core.Model
{
    public interface IIdObject
    {
        String Id { get; }
    }
}
