/*
 * Enumerates identity kinds IdCard, Passport and Guid; IdCard is zero, the default.
 */
using System;

namespace cyleLio.Core.Model
{
    public enum IndividualIdType
    {
        IdCard,
        Passport,
        Guid
    }
}
