/*
 * Each frame, when a player exists, the Text on this object shows the player's shield count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShieldUI : MonoBehaviour
{
    private Text _text;

	private void Awake ()
    {
        _text = GetComponent<Text>();
	}
	
	private void Update ()
    {
        if(Player.Ref)
            _text.text = Player.Ref.ShieldCount.ToString();
	}
}
