/*
 * Snapshots a ball's rotation and id, later relaunches it at a random angle with GameManager's
 * speed and sprite, and reports each collision to GameManager as a ball or wall hit; restore reads
 * what remember stored, so remember should run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallScript : MonoBehaviour {
    [HideInInspector]
    public int ballID;
    [HideInInspector]
    public Vector2 vel;
    [HideInInspector]
    public Quaternion rot;
    public void remember(int id){
        // A stopped ball returns early, so it keeps its earlier snapshot.
        if (GetComponent<Rigidbody2D> ().velocity.magnitude == 0) {
            return;
        }
        vel = GetComponent<Rigidbody2D> ().velocity;
        rot = GetComponent<RectTransform> ().rotation;
        ballID = id;
    }

    public void restore(){
        // The saved vel is not used; a random angle of 90 turns up into (-1, 0) times ballSpeed.
        Vector2 dir = Vector2.up.Rotate(Random.Range(0f,360f)) * GameManager.instance.ballSpeed;
        GetComponent<Rigidbody2D> ().velocity = dir;
        GetComponent<RectTransform> ().rotation = rot;
        GetComponent<CircleCollider2D> ().enabled = true;
        GetComponent<Image> ().sprite = GameManager.instance.ballSprites[ballID];
    }

	void OnCollisionEnter2D(Collision2D collision){
        if (collision.gameObject.tag == "Ball") {
            GameManager.instance.ballVsBallHit();
        } else {
            GameManager.instance.ballVsWallHit();
        }
		
	}
}
