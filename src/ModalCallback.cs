/*
 * UnityEvent carrying a modal's response and the modal that sent it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Runtime.CompilerServices;

public class ModalCallback : UnityEvent<AppModal.Response, AppModal> {
	public ModalCallback() : base() {}

}
