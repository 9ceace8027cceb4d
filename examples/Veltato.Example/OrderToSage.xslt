<?xml version="1.0" encoding="utf-8"?>
<!-- Turns a web order into a Sage order document: one OE0520 header element, one OE0500 element a line. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>
  <xsl:template match="/order">
    <OE0520>
      <CUSTOMER><xsl:value-of select="@customer"/></CUSTOMER>
      <PONUMBER><xsl:value-of select="@po"/></PONUMBER>
      <xsl:for-each select="line">
        <OE0500>
          <ITEM><xsl:value-of select="@item"/></ITEM>
          <QUANTITY><xsl:value-of select="@qty"/></QUANTITY>
        </OE0500>
      </xsl:for-each>
    </OE0520>
  </xsl:template>
</xsl:stylesheet>
