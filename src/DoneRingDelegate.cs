/*
 * Called by ConsumableRinger when its ring animation has finished.
 */
public delegate void DoneRingDelegate();
