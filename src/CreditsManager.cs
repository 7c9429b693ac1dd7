/*
 * Shows and hides a set of credits objects, firing the credits animation trigger on show and
 * calling the main menu's back handler on hide. While shown, Update checks each frame and hides
 * when the options hotkey fires or the animator reaches the end state.
 */
using UnityEngine;

public class CreditsManager : MonoBehaviour
{
	public MainMenuGUIManager MainMenu;

    public GameObject[] Objects;

	public string AnimationEndState;
	public string StartCreditsTrigger;

	public Animator creditsAnimator;

	public void Show()
	{
		for ( int i = 0; i < Objects.Length; i++ )
        {
            Objects[ i ].SetActive( true );
        }
		
		creditsAnimator.SetTrigger(StartCreditsTrigger);
	}
	
	public void Hide()
	{
		for ( int i = 0; i < Objects.Length; i++ )
        {
            Objects[ i ].SetActive( false );
        }
		
		MainMenu.OnBack();
	}
	
	
	private void Update()
	{
		// The first object stands for the whole set, so Objects must hold at least one entry.
		if ( Objects[0].activeInHierarchy )
		{
			if ( Singleton<HotkeyManager>.Instance.IsCommandActivated( OptionsDB.HotkeyEvent.OptionsMenu ) 
			 || creditsAnimator.GetCurrentAnimatorStateInfo(0).IsName(AnimationEndState) )
			{
				Hide();
			}
		}
	}
}
