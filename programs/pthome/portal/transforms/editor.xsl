<?xml version="1.0" encoding="UTF-8"?>
<!-- Turns the <page> an XUI service answers GetPageContent with into the editor's HTML form. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes"/>
  <xsl:param name="action" select="''"/>

  <xsl:template match="/">
    <xsl:apply-templates select="//*[local-name()='page']"/>
  </xsl:template>

  <xsl:template match="*[local-name()='page']">
    <form method="post" action="{$action}" class="xui-page">
      <h2><xsl:value-of select="@title"/></h2>
      <xsl:if test="@error and @error != '0'">
        <p class="xui-error">Please correct the settings of this page (code <xsl:value-of select="@error"/>).</p>
      </xsl:if>
      <table>
        <xsl:for-each select="*[local-name()='field']">
          <tr>
            <td><label for="{@name}"><xsl:value-of select="@label"/></label></td>
            <td><input type="text" id="{@name}" name="{@name}" value="{@value}"/></td>
          </tr>
        </xsl:for-each>
      </table>
    </form>
  </xsl:template>
</xsl:stylesheet>
