/*
 * Steps the editor board's visible layer up or down one row at a time, or back to showing every
 * row. ChangeNavigation keeps _row within 0 to LevelData.Size.y - 1 of LevelEditor's current
 * level, then asks TileManager to show that single row or all rows.
 */
using System;
using Assets.Scripts;
using UnityEngine;

public class LayerNavigator : MonoSingleton<LayerNavigator>
{
    #region PUBLIC

    public enum LayerNavigationType
    {
        Up,
        Down,
        Reset
    }

    #endregion

    #region PRIVATE

    private int? _row; //Current row to be displayed. Null means all rows.

    #endregion

    #region BEHAVIOUR

    public void NavigateUp()
    {
        ChangeNavigation(LayerNavigationType.Up);
    }

    public void NavigateDown()
    {
        ChangeNavigation(LayerNavigationType.Down);
    }

    public void ResetNavigation()
    {
        ChangeNavigation(LayerNavigationType.Reset);
    }

    #endregion

    #region API

    public void ChangeNavigation(LayerNavigationType type)
    {
        switch (type)
        {
            case LayerNavigationType.Up:
                // Leaving the all-rows view upward starts at row 0; leaving it downward starts at
                // the top row.
                if (_row == null)
                {
                    _row = 0;
                }
                else
                {
                    // Clamping holds the row at the ends: with Size.y = 4, Up from row 3 stays at
                    // 3 and Down from row 0 stays at 0.
                    _row = Mathf.Clamp(_row.Value + 1, 0, LevelEditor.instance.LevelData.Size.y - 1);
                }
                break;
            case LayerNavigationType.Down:
                if (_row == null)
                {
                    _row = LevelEditor.instance.LevelData.Size.y - 1;
                }
                else
                {
                    _row = Mathf.Clamp(_row.Value - 1, 0, LevelEditor.instance.LevelData.Size.y - 1);
                }
                break;
            case LayerNavigationType.Reset:
                _row = null;
                break;
            default:
                // Reached only by a value cast to the enum outside its three members.
                throw new ArgumentOutOfRangeException("type", type, null);
        }

        if (_row != null)
        {
            TileManager.instance.DisplaySingleRow(_row.Value);
            return;
        }

        TileManager.instance.DisplayAllRows();
    }

    #endregion

    protected override void InternalInit() { }

    protected override void InternalOnDestroy() { }
}
