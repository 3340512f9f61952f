/*
 * A byte-backed enum of three splash kinds; FakeProgress is 0 and the default.
 */
using Data;
using UnityEngine;
using UnityEngine.Events;

namespace UI {
	public enum SplashScreenType : byte {
		FakeProgress,
		RealProgress,
		Text
	}
}
