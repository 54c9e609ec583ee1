using UnityEngine;
using System.IO;
using System;

[Serializable]
public class test : MonoBehaviour {
	
	  public Texture2D fbTex;

	// Use this for initialization
	public void Start () {
		// fbTex must be a readable texture for EncodeToPNG to work.
		byte[] bytes = fbTex.EncodeToPNG();
    	string pathToImage = Application.persistentDataPath + "/fbicon.png";
 
    	print("pathToImage="+pathToImage);
     	// FileMode.Create overwrites the file on each run.
     	var file = new FileStream(pathToImage, FileMode.Create);
     	file.Write(bytes, 0, bytes.Length);
     	file.Close();
     	Debug.Log("Cache saved: " + pathToImage );// save the image for later use(it is 40kb) so we can use it for posting to facebook
	
	}
	
	// Update is called once per frame
	public void Update () {
	
	}
}
