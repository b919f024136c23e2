/*
 * Two members: Coins is zero and Gems is one, by declaration order.
 */
namespace QuadeVo.AtoB
{
    public enum BodyType
    {
        Coins,
        Gems,
    }
}
