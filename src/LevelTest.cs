/*
 * On scene start, creates a LevelCardDealer using all four suits and runs its endless
 * deck-generating coroutine on this object.
 */
using UnityEngine;

public class LevelTest : MonoBehaviour
{
    private bool aaaaa;

    LevelCardDealer dealer;
    void Start()
    {
        dealer = new LevelCardDealer();
        dealer.suitKind = CardDealer.SuitKind.AllSuits;
        StartCreateDeck();
    }

    private void StartCreateDeck()
    {
        StartCoroutine(dealer.AsyncCreateDeck());
    }

    // Update is called once per frame
    void Update()
    {

    }
}
