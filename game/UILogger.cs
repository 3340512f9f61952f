/*
 * On-screen debug panel: Init clears the text, and DebugLog appends one line per call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс, который описывает работу отладочной панели
/// </summary>
public class UILogger : Core.Singleton<UILogger>
{

    [SerializeField]
    Text debugText;

    /// <summary>
    /// Обрабатывает данные
    /// </summary>
    public void Init() {
        this.debugText.text = string.Empty;
    }

    /// <summary>
    /// Вывод строки на панель 
    /// </summary>
    /// <param name="value">строка</param>
    public void DebugLog(string value) {
        // Each value goes on its own line, and the text is kept until Init clears it.
        this.debugText.text += value + System.Environment.NewLine;
    }
}
