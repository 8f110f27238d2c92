/*
 * Spins this object continuously about the chosen local axes, optionally from a random starting
 * angle, and holds still while the game view is paused in any scene other than the one at
 * TitleSceneBuildIndex.
 */
using Evdarel;
using CydaNix.Util;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RotateMeByAxis : MonoBehaviour {

    private const int TitleSceneBuildIndex = 8;

    public bool randomStart;
    public float speed;
    public bool rotateX;
    public bool rotateY;
    public bool rotateZ;

    private Vector3 rotationVector;
    private bool isGameScene;

    private void Start() {

        if( SceneManager.GetActiveScene().buildIndex != TitleSceneBuildIndex ) {
            isGameScene = true;
        }

        if( randomStart ) {
			Vector3 rotateToFrame = new Vector3( 0, 0, 0 );
            if( rotateX ) rotateToFrame += new Vector3( RealRandom.Next( 0f, 360f ), 0, 0 );
			if( rotateY ) rotateToFrame += new Vector3( 0, RealRandom.Next( 0f, 360f ), 0 );
			if( rotateZ ) rotateToFrame += new Vector3( 0, 0, RealRandom.Next( 0f, 360f ) );
			transform.Rotate( rotateToFrame );
		}

        // Enabled axes add up into one axis, so X and Y together turn about the (1, 1, 0) diagonal
        // rather than about each axis separately.
        if (rotateX) rotationVector += new Vector3( 1, 0, 0 );
        if (rotateY) rotationVector += new Vector3( 0, 1, 0 );
        if (rotateZ) rotationVector += new Vector3( 0, 0, 1 );

    }

    private void Update() {

        if( isGameScene && GameView.Instance.Paused ) {
            return;
        }

        // A speed of 0.5 gives 50 degrees per second, about 0.83 per frame at 60 fps.
        transform.Rotate( rotationVector, speed * Time.deltaTime * 100, Space.Self );
    }
}
