/*
 * On start, scales the background to cover the screen and places four colliders just outside its
 * edges, using screen pixels as units; needs GameManager.instance set and at least four walls.
 */
using UnityEngine;

public class ResponsiveScript : MonoBehaviour {
    public BoxCollider2D[] walls;
    // Use this for initialization
	void Start () {
        float ratio = (float)Screen.width / (float)Screen.height;

        float newScale;
        // Screens narrower than 16:9 scale by height, otherwise by width, so a 1920x1080
        // background covers the screen; 1440x1080 gives scale 1.0.
        if (ratio < 16.0f / 9.0f) {
            newScale = (float)Screen.height / 1080.0f;
            GameManager.instance.background.GetComponent<RectTransform>().localScale = new Vector3(newScale, newScale, newScale);
        }
        else {
            newScale = (float)Screen.width / 1920.0f;
            GameManager.instance.background.GetComponent<RectTransform>().localScale = new Vector3(newScale, newScale, newScale);
        }

        float thickness = 80.0f;

        // Walls 0 to 3 sit top, right, bottom and left, each 1.2 screens long so the corners
        // overlap.
        walls[0].offset = new Vector2(0, Screen.height / 2 + thickness / 2);
        walls[0].size = new Vector2(Screen.width * 1.2f, thickness);

        walls[1].offset = new Vector2(Screen.width / 2 + thickness / 2, 0);
        walls[1].size = new Vector2(thickness, Screen.height * 1.2f);

        walls[2].offset = new Vector2(0, -Screen.height / 2 - thickness / 2);
        walls[2].size = new Vector2(Screen.width * 1.2f, thickness);

        walls[3].offset = new Vector2(-Screen.width / 2 - thickness / 2, 0);
        walls[3].size = new Vector2(thickness, Screen.height * 1.2f);
    }
}
