/*
 * Disposable step that is started and signals onEnded when it finishes.
 */
using System;

public interface IStep : IDisposable {
	void Start(Action onEnded);
}
