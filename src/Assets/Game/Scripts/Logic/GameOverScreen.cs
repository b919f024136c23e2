/*
 * Fills the end-of-run panel with the final and best scores and activates it, then sends each of
 * its three buttons to SharedUi to reload the game scene, open the collection scene, or load
 * sub-scene 0.
 */
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public class GameOverScreen : MonoBehaviour
    {
        [SerializeField]
        private TextAdapter _scoreText;

        [SerializeField]
        private TextAdapter _highScoreText;

        public void Show(int score, int highScore)
        {
            // "N0" adds group separators and drops decimals, so 12345 reads "12,345" under an
            // English culture.
            _scoreText.text = score.ToString("N0");
            _highScoreText.text = highScore.ToString("N0");
            gameObject.SetActive(true);
        }

        public void OnClickedPlayAgain()
        {
            SharedUi.instance.ReloadGameScene();
        }

        public void OnClickedBox()
        {
            SharedUi.instance.LoadCollectionScene(true);
        }

        public void OnClickedBackToLobby()
        {
            SharedUi.instance.LoadSubScene(0);
        }

    }
}
