/*
 * Holds the eye and mouth texture ids of one expression, which only the constructor sets;
 * StringFaceDictionary maps expression names to these pairs.
 */
using System;

public class FacialExpression
{
    private string eyesExpressionId;
    private string mouthExpressionId;

    public string EyeID()
    {
        return eyesExpressionId;
    }

    public string MouthID()
    {
        return mouthExpressionId;
    }

    public FacialExpression(string eyeId, string mouthId)
    {
        this.eyesExpressionId = eyeId;
        this.mouthExpressionId = mouthId;
    }
}

[Serializable]
public class StringFaceDictionary : SerializableDictionary<string, FacialExpression>
{};
