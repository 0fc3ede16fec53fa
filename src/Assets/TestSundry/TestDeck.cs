/*
 * Test deck picker that cycles a deck index with arrow clicks and opens the deck dialog for it,
 * destroying itself when the user has no decks.
 */
using UnityEngine;

public class TestDeck : MonoBehaviour
{
    int deckId;
    int deckNum;
    [SerializeField] UnityEngine.UI.Text deckIdText;
    [SerializeField] DeckDialog dd;

    void Start()
    {
        deckNum = CityDataManager.tblDeck.list.Count;
        if (deckNum == 0)
        {
            Destroy(gameObject);
            return;
        }

    }

    public void ClickArrow(int _add)
    {
        // Adding deckNum keeps a step of -1 non-negative before the modulo; with 3 decks, 0 - 1
        // wraps to 2, shown as 3.
        deckId = (deckId + _add + deckNum) % deckNum;
        deckIdText.text = (deckId + 1).ToString();
    }

    public void ClickButton()
    {
        dd.SetInfo(deckId + 1);
    }
}
