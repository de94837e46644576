// Stand-in for the mobile movie player kit: the empty base class that MoviePlayer derives from.
using UnityEngine;

public class MobileMoviePlayer : MonoBehaviour
{
}
