/*
 * Runs a coroutine that, once per second, takes the oldest finished events pack from the sibling
 * MicroAnalytics component and PUTs it as JSON to a remotely configurable URL. The pack is removed
 * from storage through ConfirmPackUploaded after a success, after a 400 or 409 response, or when
 * uploading is skipped. Other failures keep the pack queued and retry it after a doubling wait.
 * FixedUpdate aborts any request that runs longer than the timeout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using SimpleJSON;
namespace SelbeDor.MicroAnalytics
{
	internal class EventUploader : MonoBehaviour
	{
		private static long RESPONSE_OK = 200;
		private static long RESPONSE_BAD_REQUEST = 400;
		/// <summary>
		/// Seconds a request may run before FixedUpdate aborts it.
		/// </summary>
		private float TIMEOUT = 60;

		private MicroAnalytics microAnalytics;
		private EventsPack packCurrentlyUploaded = null;
		
		private UnityWebRequest requestInProgress;
		
		private string analyticsUrl = "https://microanalytics.example/events";
		
		private float uploadStartTime;
		private bool isEnabled = true;

		void Awake()
		{
			// URLとIsEnabledはリモート操作可能
			isEnabled = new ParameterCustomizer().IsMicroAnalyticsEnabled;
			analyticsUrl = new ParameterCustomizer().MicroAnalyticsURL;

			microAnalytics = transform.GetComponent<MicroAnalytics>();

			StartCoroutine( UploadMicroAnalyticsPack() );
	    }

		IEnumerator UploadMicroAnalyticsPack()
		{
			// Retry delay in seconds. It doubles after each failed attempt (10, 20, 40) and resets
			// to 10 after any confirmed pack.
			int serverRetryWait = 10;
			while (true) 
			{
				packCurrentlyUploaded = microAnalytics.GetPackToUpload();

				if(packCurrentlyUploaded != null)
				{
					// In the editor, when uploading is disabled, or once the waiting-pack count
					// reaches the configured limit, the pack is discarded through the else branch
					// instead of being sent.
					if(Application.isEditor == false && isEnabled && microAnalytics.GetNumberOfWaitingPacks() < new ParameterCustomizer().MicroAnalyticsPacksLimit)
					{
						EventsPackRequest request = new EventsPackRequest(packCurrentlyUploaded);
						string postData = request.GetJSON();
						using (UnityWebRequest www = UnityWebRequest.Put(analyticsUrl, postData))
						{	
							// Send the request and wait for a response
							www.SetRequestHeader("Content-Type", "application/json");
							
							requestInProgress = www;
							uploadStartTime = Time.time;
							
							yield return www.Send();
							
							requestInProgress = null;
							
							// Any response other than 200 counts as a failure at this point,
							// before 400 and 409 are reclassified below.
							var isError = www.isError || www.responseCode != RESPONSE_OK;

							if(isError)
							{
								// Rejected and duplicate packs are confirmed like successes, so
								// the queue moves past them instead of retrying them.
								if(www.responseCode == RESPONSE_BAD_REQUEST)
								{
									Debug.LogWarning("MicroAnalytics packet rejected");
									isError = false;
								}
								else if(www.responseCode == 409)
								{
									Debug.LogWarning("MicroAnalytics packet duplicated");
									isError = false;
								}
							}

							if(isError)
							{
								// Some error, wait and retry
								Debug.Log(www.error);
								
								// The pack is not confirmed here, so the next pass fetches the
								// same pack again after this wait and the one-second loop wait.
								yield return new WaitForSeconds(serverRetryWait);
								serverRetryWait *= 2;
							}
							else
							{
								microAnalytics.ConfirmPackUploaded();
								serverRetryWait = 10;
							}
						}
					}
					else // delete non posted data and increment
					{
						microAnalytics.ConfirmPackUploaded();
					}
				
				}

				yield return new WaitForSeconds(1);
			}
		}

		void FixedUpdate()
		{
			if(requestInProgress != null && Time.time > uploadStartTime + TIMEOUT)
			{
				requestInProgress.Abort();
			}
		}
	}
}
