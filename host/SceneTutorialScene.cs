// The TutorialScene description (see Scenes.cs).
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterTutorialScene()
	{
		// TutorialManager turns the main camera's parent toward the mineral.
		ObjectDescription camera = new ObjectDescription("CameraRig");
		camera.children = new[] { new ObjectDescription("Main Camera", typeof(Camera)) };
		Engine.RegisterScene("TutorialScene",
			new ObjectDescription("TutorialManager", typeof(TutorialManager)),
			camera);
	}
}
