/*
 * Base rule that keeps the last test's tooltip and canDo; both tests fail by default.
 */
using UnityEngine;

public abstract class AbstractRule : AbstractFact, Rule {
	protected string tooltip;
	protected bool canDo;

	public AbstractRule() {
	}

	public virtual bool Test_UI(string actor) {
		return false;
	}

	public virtual bool Test(string actor) {
		return false;
	}
}
