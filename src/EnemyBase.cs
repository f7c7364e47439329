using UnityEngine;

/// <summary>
/// 怪物图片向左，动画图片方向为右朝向
/// </summary>
public class EnemyBase : CharBase {
	// Use this for initialization
    protected override void Start()
	{
        // Keep the base calls so CharBase setup and per-frame logic still run.
        base.Start();
	}
	
	// Update is called once per frame
    protected override void Update()
	{
        base.Update();
	}
}
