/*
 * Setters for the level screen's four labels, two result panels and shuffle button, plus a button
 * callback that forwards to ShuffleButtonAction, which LevelLogicController assigns in Start.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class LevelUIController : UIController {

    [SerializeField] private Text targetLabel;
    [SerializeField] private Text movesLabel;
    [SerializeField] private Text scoreLabel;
    [SerializeField] private Text levelLabel;

    [SerializeField] private GameObject levelCompletePanel;
    [SerializeField] private GameObject tryAgainPanel;
    [SerializeField] private Button shuffleButton;

    // Обработчик кнопки мешалки, необходимо проиграть анимацию перед тем как перемешивать всё
    public Action ShuffleButtonAction;


    public void SetLevelCompletePanelActive(bool active)
    {
        levelCompletePanel.SetActive(active);
    }

    public void SetTryAgainPanelActive(bool active)
    {
        tryAgainPanel.SetActive(active);
    }

    /// <summary>
    /// SetActive hides the button entirely, while the interactable setter below keeps it visible
    /// but unclickable.
    /// </summary>
    public void SetShuffleButtonActive(bool active)
    {
        shuffleButton.gameObject.SetActive(active);
    }

    public void SetShuffleButtonInteractable(bool interactable)
    {
        shuffleButton.interactable = interactable;
    }


    public void SetTargetLabelText(string text)
    {
        targetLabel.text = text;
    }

    public void SetMovesLabelText(string text)
    {
        movesLabel.text = text;
    }

    public void SetScoreLabelText(string text)
    {
        scoreLabel.text = text;
    }

    public void SetLevelLabelText(string text)
    {
        levelLabel.text = text;
    }


    // Обработчик кнопки мешалки
    public void ShuffleButtonPressed()
    {
        // Invoked without a null check, so a press before the action is assigned throws.
        ShuffleButtonAction();
    }
}
