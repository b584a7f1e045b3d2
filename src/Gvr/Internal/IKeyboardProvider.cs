/*
 * Keyboard backend contract: it is created with an event callback, then updated, rendered per eye,
 * shown or hidden, paused or resumed, and read into a caller-supplied KeyboardState, and it
 * exposes editable text.
 */
using UnityEngine;

namespace Gvr.Internal
{
    interface IKeyboardProvider
    {
        void OnPause();

        void OnResume();

        void ReadState(KeyboardState outState);

        bool Create(GvrKeyboard.KeyboardCallback keyboardEvent);

        void UpdateData();

        void Render(int eye, Matrix4x4 modelview, Matrix4x4 projection, Rect viewport);

        void Hide();

        void Show(Matrix4x4 controllerMatrix, bool useRecommended, float distance, Matrix4x4 model);

        void SetInputMode(GvrKeyboardInputMode mode);

        string EditorText { get; set; }
    }
}
