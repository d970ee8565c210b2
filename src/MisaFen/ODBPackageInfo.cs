using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// One on-demand package to put on a fighter: its kind, whose package it is (the player's skin
	/// or equipped weapon names it), and the fighter's object and animator.
	/// </summary>
	public class ODBPackageInfo
	{
		public ODBPackageType type;
		public PlayerState player;
		public GameObject model;
		public Animator animator;

		public ODBPackageInfo(ODBPackageType _type, PlayerState _player, GameObject _model, Animator _animator)
		{
			type = _type;
			player = _player;
			model = _model;
			animator = _animator;
		}
	}
}
