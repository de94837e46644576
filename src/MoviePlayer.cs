/*
 * Subclass of MobileMoviePlayer whose only addition is an empty private method.
 */
using UnityEngine;

public class MoviePlayer : MobileMoviePlayer {

    private void Test() {

    }
}
