/*
 * Posts a file name and text as UTF-8 form fields to a fixed server script, one upload at a time,
 * and keeps the outcome in status.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class UploadToServer : MonoBehaviour 
{
	private string phpUrl = "http://uploads.example/PHP/writeToFile.php";
	public bool uploading = false;
	
	public string status;
	
	public void Upload(string fileName, string text)
	{
		if (!uploading)
		{
			StartCoroutine(UploadText(fileName, text));
		}
		else
		{
			Debug.Log("Current uploading a level, please wait.");
		}
	}
	
	IEnumerator UploadText(string fileNameToUse, string textToUse) 
	{
		// uploading turns away new Upload calls until two seconds after the reply. status ends as
		// the request error or the server's response text.
		uploading = true;
		status = "Uploading...";
		WWWForm form = new WWWForm();
		form.AddField ("filename", fileNameToUse, Encoding.UTF8);
		form.AddField ("text", textToUse, Encoding.UTF8);
		WWW upload = new WWW(phpUrl, form);
		
		yield return upload;
		if (upload.error != null)
		{
			status = upload.error;
		}
		else
		{
			status = upload.text;
		}
		
		Debug.Log(status);
		
		yield return new WaitForSeconds(2);
		
		uploading = false;
	}
}
