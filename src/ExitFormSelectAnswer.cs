/*
 * A button that passes its configured Answer to the ExitFormControllerUni on the
 * ExitFormController object, which it resolves at Start. If that object is unset or has no such
 * component, taps do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitFormSelectAnswer : BaseSelectedButtonWidget
{
	public enum ExitFormAnswerType
    {
        CloseForm,
        ExitGame
    }

    public GameObject       ExitFormController;
    public ExitFormAnswerType Answer;

    private ExitFormControllerUni _controller;

    protected override void DoAction()
    {
        if (_controller != null)
            _controller.SelectAnswer(Answer);
    }

    void TouchAction()
    {
		MgAudioHelper.Click();
        DoAction();
    }

    void Start()
    {
        if (ExitFormController != null)
            _controller = ExitFormController.GetComponent<ExitFormControllerUni>();
    }
}
