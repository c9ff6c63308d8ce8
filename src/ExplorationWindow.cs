/*
 * Modal that describes an explorable place with its title and info text. Pressing continue makes
 * the stored visitor explore the place, and then the window closes.
 */
using UnityEngine;
using UnityEngine.UI;

//
// Окно исследования
//
public class ExplorationWindow : ModalWindow
{
    public static ExplorationWindow Create(ExplorablePlaceController place, OwnedObjectController visitor)
    {
        ExplorationWindow modal = ModalWindow.CreateModal<ExplorationWindow>("explorationWindowPrefab");
        modal._place = place;
        modal._visitor = visitor;
        modal._mainText.text = place.GetMainText();
        modal._text.text = place.GetInfoText();
        return modal;
    }

    public void OnContinue()
    {
        _place.Explore(_visitor);
        Close();
    }

    private ExplorablePlaceController _place;
    private OwnedObjectController _visitor;

    public Text _text;

    public Image _image;
}
