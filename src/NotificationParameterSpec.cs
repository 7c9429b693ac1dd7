using System;
using UnityEngine;

/// <summary>
/// The value types of a notification parameter.
/// </summary>
[System.Serializable]
public class NotificationParameterSpec : DBParamsSpec<NotificationsDB.ParameterType>
{
}
