/*
 * Plain data holder that carries a zone, the remaining score, a cost and an ad callback together.
 */
using System;
using Data;

public class ExtraMovesInfo
{
    public ZoneData ZoneData;
    public int scoreLeft;

    public int cost;

    public Action adsCallback;
}
