/*
 * Builds the levels gallery. On every ShowPanel call it clears the grid container and
 * re-instantiates one LevelButton per entry in the tile metadata, one every 0.03 s of real time.
 * Sub-tiles are added for decorations the level state marks as done. A selected button loads its
 * level through GameLogic and closes the panel.
 */
using Assets.Scripts;
using System.Linq;
using UnityEngine;

public class LevelsScroll : MonoBehaviour
{
    [SerializeField]
    private LevelButton _levelButtonPrefab;
    [SerializeField]
    private GameObject _panel;
    [SerializeField]
    private TileMetadata _metadata;
    [SerializeField]
    private Transform _gridContainer;

    void Start()
    {
    }

    public void ShowPanel(bool show)
    {
        _panel.gameObject.SetActive(show);
        // CreateGrid runs for both show and hide, so hiding also clears and refills the container.
        CreateGrid();
    }

    private void OnEnable()
    {
        
    }

    private void CreateGrid()
    {
        foreach (Transform child in _gridContainer.transform)
        {
            Destroy(child.gameObject);
        }

        // An earlier fill still running is stopped, so reopening quickly fills the container once.
        StopAllCoroutines();
        StartCoroutine(GradualCreation());
    }

    private System.Collections.IEnumerator GradualCreation()
    {
        foreach (var level in _metadata.LevelThumbnailsData)
        {
            var newButton = Instantiate(_levelButtonPrefab, _gridContainer);
            // A null state gives a button that is not completed and has no sub-tiles.
            var levelState = GameManager.instance.GetLevelState(level.LevelName);

            bool isCompleted = false;
            if (levelState != null)
            {
                isCompleted = levelState.IsCompleted;
                // First throws if nothing matches. Since level comes from this same list, it finds
                // the current entry, or an earlier one with the same name.
                var currentLevelData = _metadata.LevelThumbnailsData.First((c) => c.LevelName == level.LevelName);
                if (levelState.DidPaidDecoration)
                {
                    newButton.CreateSubTile(
                        currentLevelData.PaidDecoration.Thumbnail,
                        currentLevelData.PaidDecoration.Position);
                }
                if (levelState.DidPremiumDecoration)
                {
                    newButton.CreateSubTile(
                        currentLevelData.PremiumDecoration.Thumbnail,
                        currentLevelData.PremiumDecoration.Position);
                }
            }

            // Premium is already combined with the player's flag here, so premium players always
            // get unlocked buttons.
            newButton.Create(level.LevelThumbnail, level.LevelName, level.IsPremium && !GameManager.instance.IsPremium, isCompleted);
            // Each subscription is released by LevelButton.OnDestroy when CreateGrid destroys that
            // button.
            newButton.LevelSelected += OnLevelClicked;
            yield return new WaitForSecondsRealtime(0.03f);
        }
    }

    private void OnLevelClicked(string levelName)
    {
        GameLogic.instance.LoadLevel(levelName, false);
        _panel.SetActive(false);
    }
}
