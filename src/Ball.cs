/*
 * Animates a clicked ball along its local z axis and advances the string-based selection state
 * kept on GameManager. A click while gm.status is selectBall raises the ball by
 * GameManager._ball_clicked_y. Update then eases the ball toward targetPos and, on arrival, sets
 * gm.status to its next value. That step may start a second move back to originalPos.z, which ends
 * in removeBall. setGameManager must run before any click or arrival, since both read gm.
 */
using UnityEngine;


public class Ball : MonoBehaviour
{
    public GameObject go;
    public Vector3 targetPos;
    public Vector3 originalPos;
    public int x;
    public int y;
    public string status;    //状态

    private GameManager gm;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(status == "move"){
            // Each frame covers deltaTime*10 of the remaining gap, about one sixth at 60 fps, so
            // the ball slows near the target.
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, Time.deltaTime * 10);
            if((transform.localPosition - targetPos).magnitude < 0.01f)
            {
                // Snaps to the target once within 0.01 units, because the easing alone never lands
                // exactly.
                transform.localPosition = new Vector3(targetPos.x, targetPos.y, targetPos.z);
                status = "stop";

                //cancel down
                if(gm.status == "selectedMovingDown"){
                    gm.status = "selectBall";
                    gm.removeBall();
                    originalPos = new Vector3(targetPos.x, targetPos.y, targetPos.z);
                }
                //cancel up
                if(gm.status == "selectedMoving"){
                    gm.status = "selected";
                }

                if(gm.status == "selectBallCancel"){
                    gm.status = "selectBall";
                }

                //continue
                if(gm.status == "selectedMoving2"){
                    gm.status = "selectedMovingDown";
                    // Keeps x and y but returns z to originalPos.z, so the next arrival is handled
                    // as selectedMovingDown.
                    targetPos = new Vector3(targetPos.x, targetPos.y, originalPos.z);
                    status = "move";
                    AudioManager.getInstance().playSfx(AudioManager.getInstance().audio_click2);
                }
            }
        }

    }
    public void setGameManager(GameManager gm)
    {
        this.gm = gm;
    }

    private void OnMouseDown() {
        AudioManager.getInstance().playSfx(AudioManager.getInstance().audio_click);
        Debug.Log("gm.status=" + gm.status + " ball status:" + status);

        //cancel selected (cancel down)
        if(gm.status=="selected"){
            gm.selectCancelCallBack();
        }

        //selected
        if(gm.status=="selectBall" && status == "stop"){
            gm.selectedCallBack(this);
            status = "move";
            // The lift is applied to local z, not y.
            targetPos = new Vector3(transform.localPosition.x, transform.localPosition.y, 
            transform.localPosition.z + GameManager._ball_clicked_y);
            Debug.Log("Click");
        }
        
    }
}
