/*
 * Publishes the coin and star destination points through a static instance set in Awake, which
 * AtoBSender reads.
 */
using QuadeVo.AtoB;
using UnityEngine;

public class AtoBReceiver : MonoBehaviour
{
    public static AtoBReceiver instance;
    public BesierPointInput CoinsInput;
    public BesierPointInput StarsInput;


    private void Awake()
    {
        instance = this;
    }
}
