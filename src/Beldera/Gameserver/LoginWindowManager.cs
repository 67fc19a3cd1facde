/*
 * A login window that tries to sign in silently on each registered platform and also offers a
 * manual confirmation prompt. Outside the editor, ShowLogin asks every platform manager whether
 * its user is already authorised. The first platform that answers yes gets
 * GameserverManager.SignIn; success hides the spinner and the prompt and runs afterSignIn, while
 * failure falls back to ShowContentLogin. The active instance is published in a static field
 * between OnEnable and OnDestroy.
 */
using System;
using System.Collections.Generic;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using Confirmator;
using UnityEngine;

namespace Beldera.Gameserver {
[RequireComponent( typeof( GameserverConnector ) )]
public class LoginWindowManager : ConfirmationManager {
	public GameObject spinner;
	public GameObject content;

	public static LoginWindowManager loginInstance;

	int tryCount;
	int returnCount;

	public void OnEnable() {
		loginInstance=this;
	}

	public void Start() {
	}

	public void ShowLogin( System.Action afterSignIn, System.Action onCancelOrError ) {
		Debug.LogFormat("#GAME33#showlogin: afterSignIn: {0}, onCancelOrError {1}",afterSignIn!=null?"is set":"is null",onCancelOrError!=null?"is set":"is null");
		gameObject.SetActive( true );
		StartCoroutine( PermanteFocus() );

		if( !Application.isEditor ) {
			tryCount = 0;
			returnCount = 0;

			bool authorised = false;
			foreach( KeyValuePair<Platform, PlatformManager> platform in GameserverManager.platform ) {
				// The loop variable is copied so that each callback closes over its own platform.
				KeyValuePair<Platform, PlatformManager> currentPlatform = platform;
				currentPlatform.Value.CheckIfUserIsAuthorised( () => {
					PridaVia.CLogger.LogFormat<GameserverConnector>( "#login window# user can be authorised on platform {0}", currentPlatform.Key);
					// This flag is shared by all platform callbacks of one ShowLogin call, so at
					// most one platform sign-in is started per call.
					if( authorised ) {
						PridaVia.CLogger.LogFormat<GameserverConnector>( "#login window# user already authorised, cancel authorization with platform {0}.", currentPlatform.Key);
						return;
					}

					returnCount++;
					authorised = true;
					GameserverManager.SignIn(currentPlatform.Key,
					                         message => {
						                         PridaVia.CLogger.LogFormat<GameserverConnector>( "#login window# signed on platform {0}", currentPlatform.Key);
						                         if(spinner != null)
							                         spinner.SetActive( false );
						                         hideConfirm();
						                         if(afterSignIn!=null)
							                         afterSignIn();
					                         },
					                         message => {
						                         PridaVia.CLogger.LogFormat<GameserverConnector>( "#login window# sign failed on platform {0}", currentPlatform.Key);
						                         ShowContentLogin(afterSignIn,onCancelOrError);
					                         } );
				},
				() => {
					PridaVia.CLogger.LogFormat<GameserverConnector>( "#login window# user CAN NOT be authorised on platform {0}", platform.Key);
					if(authorised)
						return;
					returnCount++;
					if(returnCount!= tryCount)
						return;
					ShowContentLogin(afterSignIn,onCancelOrError);
				} );
			}
		}


		// Runs whether or not platform checks were started, including in the editor where none
		// are, so the manual prompt is set up on this path too.
		ShowContentLogin(afterSignIn,onCancelOrError);
	}


	/// <summary>
	/// Both the confirm and cancel actions close the window before calling the matching callback,
	/// and either callback may be null.
	/// </summary>
	void ShowContentLogin( System.Action afterSignIn, System.Action onCancelOrError ) {
		content.SetActive( true );
		showConfirm(
		            () => {
			            HideLogin();
			            if(afterSignIn!=null)
				            afterSignIn();
		            },
		            () => {
			            HideLogin();
			            if(onCancelOrError!=null)
				            onCancelOrError();
		            }
		            );
	}

	public void HideLogin() {
		gameObject.SetActive( false );
	}

	public void OnDestroy() {
		loginInstance=null;
	}
}
}
