/*
 * Empty MonoBehaviour; only its presence on a GameObject can carry meaning.
 */
using UnityEngine;

namespace GalleVo.ProArray.Runtime {
	public class ProArrayIgnore : MonoBehaviour
	{

	}
}
