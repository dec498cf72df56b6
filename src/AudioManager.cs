/*
 * Plays one-shot sound effects through a static singleton, but only while GameManager.soundEnable
 * is true; other scripts reach it through getInstance and pass one of the assigned clips.
 */
using UnityEngine;



public class AudioManager : MonoBehaviour
{
    public AudioSource audioSfxSource;
    public AudioSource audioMusicSource;

    public static AudioManager _instance;


    public AudioClip audio_startGame;
    public AudioClip audio_btn_click;
    public AudioClip audio_click;
    public AudioClip audio_click2;
    public AudioClip audio_endGame;
    public AudioClip audio_winGame;

    private void Awake()
    {
        // The last instance to run Awake wins, and getInstance returns null until some Awake has
        // run.
        _instance = this;
    }

    //get instance
    public static AudioManager getInstance(){
        return _instance;
    }

    void Start()
    {

    }
    public void playSfx(AudioClip a){
        if(GameManager.soundEnable){
            audioSfxSource.PlayOneShot(a);
        }
    }
    void stopSfx()
    {
        audioSfxSource.Stop();
    }



    // Update is called once per frame
    void Update()
    {
        
    }
}
