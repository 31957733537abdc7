/*
 * Patient participant type that adds no members of its own beyond Individual and IParticipant.
 */
namespace cyleLio.Core.Model
{
    public class Patient : Individual, IParticipant
    {
    }
}
